// Stand-in for MySql.Data.Entity's SQL generation for .NET's own Entity Framework (System.Data.Entity): MySQL for the command
// trees of inserts (the generated key read back with LAST_INSERT_ID()) and of queries built from scans, filters, projections,
// inner and left outer joins, sorts, limits and counts, one nested SELECT a node. Other trees and expressions are refused.
using System;
using System.Collections.Generic;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    sealed class MySqlSqlGenerator
    {
        /// <summary>A SELECT statement, the column that holds each member path of its rows, and the columns it is sorted by.</summary>
        sealed class Relation
        {
            public string Sql;
            public Dictionary<string, string> Columns = new Dictionary<string, string>();
            public List<string> OrderBy = new List<string>();
        }

        /// <summary>A variable of the tree: the alias of its relation in the FROM clause, and that relation's columns.</summary>
        sealed class Scope
        {
            public string Alias;
            public Dictionary<string, string> Columns;
        }

        readonly MySqlParameterCollection _parameters;
        readonly Dictionary<string, Scope> _variables = new Dictionary<string, Scope>();
        int _aliases, _sortColumns;

        public MySqlSqlGenerator(MySqlParameterCollection parameters) { _parameters = parameters; }

        /// <summary>The statement of a query or insert tree; a query's column types are given for its reader.</summary>
        public string Generate(DbCommandTree tree, out Type[] columnTypes)
        {
            columnTypes = null;
            var insert = tree as DbInsertCommandTree;
            if (insert != null) return Insert(insert);
            var query = tree as DbQueryCommandTree;
            if (query == null) throw new NotSupportedException("Command trees of kind " + tree.GetType().Name + " are not supported.");

            Relation relation = Relate(query.Query);
            string alias = NewAlias();
            var columns = new List<string>();
            var types = new List<Type>();
            EdmType element = ((CollectionType)query.Query.ResultType.EdmType).TypeUsage.EdmType;
            if (element is PrimitiveType)
            {
                columns.Add(alias + "." + relation.Columns[""]);
                types.Add(((PrimitiveType)element).ClrEquivalentType);
            }
            else
            {
                foreach (EdmProperty property in ((StructuralType)element).Members)
                {
                    columns.Add(alias + "." + relation.Columns[property.Name] + " AS " + Quote(property.Name));
                    types.Add(((PrimitiveType)property.TypeUsage.EdmType).ClrEquivalentType);
                }
            }
            columnTypes = types.ToArray();
            return "SELECT " + string.Join(", ", columns) + " FROM (" + relation.Sql + ") AS " + alias + OrderBy(alias, relation);
        }

        string Insert(DbInsertCommandTree tree)
        {
            var table = (EntitySetBase)((DbScanExpression)tree.Target.Expression).Target;
            var columns = new List<string>();
            var values = new List<string>();
            foreach (DbSetClause clause in tree.SetClauses)
            {
                columns.Add(Quote(((DbPropertyExpression)clause.Property).Property.Name));
                values.Add(Scalar(clause.Value));
            }
            string sql = "INSERT INTO " + Quote(table.Name) + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
            if (tree.Returning == null) return sql;

            if (table.ElementType.KeyMembers.Count != 1) throw new NotSupportedException("Only a single generated key is read back.");
            var returned = ((DbNewInstanceExpression)tree.Returning).Arguments.Select(a => Quote(((DbPropertyExpression)a).Property.Name));
            return sql + "; SELECT " + string.Join(", ", returned) + " FROM " + Quote(table.Name)
                + " WHERE " + Quote(table.ElementType.KeyMembers[0].Name) + " = LAST_INSERT_ID()";
        }

        Relation Relate(DbExpression expression)
        {
            var relation = new Relation();
            string alias;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var table = (EntitySetBase)((DbScanExpression)expression).Target;
                    foreach (EdmMember member in table.ElementType.Members) relation.Columns[member.Name] = Quote(member.Name);
                    relation.Sql = "SELECT * FROM " + Quote(table.Name);
                    return relation;

                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)expression;
                    Relation filtered = Enter(filter.Input, out alias);
                    relation.Sql = "SELECT * FROM (" + filtered.Sql + ") AS " + alias + " WHERE " + Scalar(filter.Predicate);
                    return Leave(filter.Input, filtered, relation);

                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)expression;
                    Relation projected = Enter(project.Input, out alias);
                    var list = new List<string>();
                    foreach (var column in Columns(project.Projection, ""))
                    {
                        relation.Columns[column.Key] = "c" + (list.Count + 1);
                        list.Add(column.Value + " AS c" + (list.Count + 1));
                    }
                    list.AddRange(projected.OrderBy.Select(s => alias + "." + SortColumn(s) + " AS " + SortColumn(s)));
                    relation.OrderBy = projected.OrderBy;
                    relation.Sql = "SELECT " + string.Join(", ", list) + " FROM (" + projected.Sql + ") AS " + alias;
                    Leave(project.Input, null, null);
                    return relation;

                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    var join = (DbJoinExpression)expression;
                    return Join(relation, new[] { join.Left, join.Right },
                        (expression.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN "), join.JoinCondition);

                case DbExpressionKind.CrossJoin:
                    return Join(relation, ((DbCrossJoinExpression)expression).Inputs, " CROSS JOIN ", null);

                case DbExpressionKind.Sort:
                    // The sort keys become columns of their own, kept by the nodes above, so the statement can still be sorted by
                    // them at the top (MySQL keeps no order of a nested SELECT) and before a LIMIT.
                    var sort = (DbSortExpression)expression;
                    Relation sorted = Enter(sort.Input, out alias);
                    var keys = new List<string>();
                    foreach (DbSortClause clause in sort.SortOrder)
                    {
                        string column = "s" + (++_sortColumns);
                        keys.Add(Scalar(clause.Expression) + " AS " + column);
                        relation.OrderBy.Add(column + (clause.Ascending ? " ASC" : " DESC"));
                    }
                    relation.Sql = "SELECT " + alias + ".*, " + string.Join(", ", keys) + " FROM (" + sorted.Sql + ") AS " + alias;
                    relation.Columns = sorted.Columns;
                    Leave(sort.Input, null, null);
                    return relation;

                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)expression;
                    if (limit.WithTies) throw new NotSupportedException("LIMIT WITH TIES is not supported.");
                    Relation limited = Relate(limit.Argument);
                    alias = NewAlias();
                    relation.Sql = "SELECT * FROM (" + limited.Sql + ") AS " + alias + OrderBy(alias, limited) + " LIMIT " + Scalar(limit.Limit);
                    relation.Columns = limited.Columns;
                    relation.OrderBy = limited.OrderBy;
                    return relation;

                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)expression;
                    Relation grouped = Relate(group.Input.Expression);
                    alias = NewAlias();
                    _variables[group.Input.VariableName] = new Scope { Alias = alias, Columns = grouped.Columns };
                    var row = (RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType;
                    var selected = new List<string>();
                    var keySql = group.Keys.Select(Scalar).ToList();
                    selected.AddRange(keySql);
                    selected.AddRange(group.Aggregates.Select(Aggregate));
                    for (int i = 0; i < selected.Count; i++)
                    {
                        relation.Columns[row.Properties[i].Name] = "c" + (i + 1);
                        selected[i] += " AS c" + (i + 1);
                    }
                    relation.Sql = "SELECT " + string.Join(", ", selected) + " FROM (" + grouped.Sql + ") AS " + alias
                        + (keySql.Count > 0 ? " GROUP BY " + string.Join(", ", keySql) : "");
                    _variables.Remove(group.Input.VariableName);
                    return relation;

                default:
                    throw new NotSupportedException("Expressions of kind " + expression.ExpressionKind + " are not supported as relations.");
            }
        }

        Relation Join(Relation relation, IList<DbExpressionBinding> inputs, string kind, DbExpression condition)
        {
            var from = new StringBuilder();
            var list = new List<string>();
            foreach (DbExpressionBinding input in inputs)
            {
                string alias;
                Relation joined = Enter(input, out alias);
                from.Append(from.Length == 0 ? "" : kind).Append("(" + joined.Sql + ") AS " + alias);
                foreach (var column in joined.Columns)
                {
                    relation.Columns[input.VariableName + "." + column.Key] = "c" + (list.Count + 1);
                    list.Add(alias + "." + column.Value + " AS c" + (list.Count + 1));
                }
            }
            if (condition != null) from.Append(" ON " + Scalar(condition));
            foreach (DbExpressionBinding input in inputs) _variables.Remove(input.VariableName);
            relation.Sql = "SELECT " + string.Join(", ", list) + " FROM " + from;
            return relation;
        }

        /// <summary>Relates the binding's expression and binds its variable to a new alias of it.</summary>
        Relation Enter(DbExpressionBinding binding, out string alias)
        {
            Relation relation = Relate(binding.Expression);
            alias = NewAlias();
            _variables[binding.VariableName] = new Scope { Alias = alias, Columns = relation.Columns };
            return relation;
        }

        /// <summary>Unbinds the variable; a filtered relation keeps the columns and order of its input.</summary>
        Relation Leave(DbExpressionBinding binding, Relation input, Relation relation)
        {
            _variables.Remove(binding.VariableName);
            if (relation != null)
            {
                relation.Columns = input.Columns;
                relation.OrderBy = input.OrderBy;
            }
            return relation;
        }

        string OrderBy(string alias, Relation relation)
        {
            return relation.OrderBy.Count == 0 ? "" : " ORDER BY " + string.Join(", ", relation.OrderBy.Select(s => alias + "." + s));
        }

        /// <summary>The columns of a value: one (path prefix) for a primitive value, one a member path for a row or entity.</summary>
        IEnumerable<KeyValuePair<string, string>> Columns(DbExpression expression, string prefix)
        {
            if (expression.ResultType.EdmType is PrimitiveType)
            {
                return new[] { new KeyValuePair<string, string>(prefix, Scalar(expression)) };
            }
            if (expression.ExpressionKind == DbExpressionKind.NewInstance)
            {
                var members = ((StructuralType)expression.ResultType.EdmType).Members;
                return ((DbNewInstanceExpression)expression).Arguments.SelectMany((a, i) => Columns(a, Path(prefix, members[i].Name))).ToList();
            }
            string path;
            Scope scope = Resolve(expression, out path);
            return scope.Columns.Where(c => path == "" || c.Key.StartsWith(path + "."))
                .Select(c => new KeyValuePair<string, string>(Path(prefix, path == "" ? c.Key : c.Key.Substring(path.Length + 1)), scope.Alias + "." + c.Value))
                .ToList();
        }

        static string SortColumn(string orderBy) { return orderBy.Substring(0, orderBy.IndexOf(' ')); }

        static string Path(string prefix, string name) { return prefix == "" ? name : prefix + "." + name; }

        /// <summary>The variable that a chain of member accesses starts from, and the member path.</summary>
        Scope Resolve(DbExpression expression, out string path)
        {
            path = "";
            while (expression.ExpressionKind == DbExpressionKind.Property)
            {
                var property = (DbPropertyExpression)expression;
                path = path == "" ? property.Property.Name : property.Property.Name + "." + path;
                expression = property.Instance;
            }
            if (expression.ExpressionKind != DbExpressionKind.VariableReference)
            {
                throw new NotSupportedException("Members of " + expression.ExpressionKind + " expressions are not supported.");
            }
            return _variables[((DbVariableReferenceExpression)expression).VariableName];
        }

        string Aggregate(DbAggregate aggregate)
        {
            var function = aggregate as DbFunctionAggregate;
            if (function == null || (function.Function.Name != "Count" && function.Function.Name != "BigCount"))
            {
                throw new NotSupportedException("Only the Count aggregate is supported.");
            }
            return "COUNT(" + (function.Distinct ? "DISTINCT " : "") + Scalar(aggregate.Arguments[0]) + ")";
        }

        string Scalar(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    string name = "c" + _parameters.Count;
                    _parameters.Add(new MySqlParameter(name, ((DbConstantExpression)expression).Value));
                    return "@" + name;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.Property:
                    string path;
                    Scope scope = Resolve(expression, out path);
                    return scope.Alias + "." + scope.Columns[path];
                case DbExpressionKind.Equals: return Binary(expression, " = ");
                case DbExpressionKind.NotEquals: return Binary(expression, " <> ");
                case DbExpressionKind.LessThan: return Binary(expression, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(expression, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(expression, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(expression, " >= ");
                case DbExpressionKind.And: return Binary(expression, " AND ");
                case DbExpressionKind.Or: return Binary(expression, " OR ");
                case DbExpressionKind.Not:
                    return "(NOT " + Scalar(((DbNotExpression)expression).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Scalar(((DbIsNullExpression)expression).Argument) + " IS NULL)";
                case DbExpressionKind.Case:
                    var conditional = (DbCaseExpression)expression;
                    var sql = new StringBuilder("CASE");
                    for (int i = 0; i < conditional.When.Count; i++)
                    {
                        sql.Append(" WHEN " + Scalar(conditional.When[i]) + " THEN " + Scalar(conditional.Then[i]));
                    }
                    return sql.Append(" ELSE " + Scalar(conditional.Else) + " END").ToString();
                case DbExpressionKind.Cast:
                    return "CAST(" + Scalar(((DbCastExpression)expression).Argument) + " AS " + CastType(expression.ResultType) + ")";
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)expression;
                    if (function.Function.NamespaceName == "Edm" && function.Function.Name == "ToLower")
                    {
                        return "LOWER(" + Scalar(function.Arguments[0]) + ")";
                    }
                    if (function.Function.NamespaceName == "Edm" && function.Function.Name == "Length")
                    {
                        return "CHAR_LENGTH(" + Scalar(function.Arguments[0]) + ")";
                    }
                    throw new NotSupportedException("The function " + function.Function.FullName + " is not supported.");
                default:
                    throw new NotSupportedException("Expressions of kind " + expression.ExpressionKind + " are not supported.");
            }
        }

        string Binary(DbExpression expression, string op)
        {
            var binary = (DbBinaryExpression)expression;
            return "(" + Scalar(binary.Left) + op + Scalar(binary.Right) + ")";
        }

        static string CastType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                case PrimitiveTypeKind.Int32: return "SIGNED";
                case PrimitiveTypeKind.String: return "CHAR";
                case PrimitiveTypeKind.DateTime: return "DATETIME";
                default: throw new NotSupportedException("No cast to " + type.EdmType.Name + ".");
            }
        }

        string NewAlias() { return "t" + (++_aliases); }

        static string Quote(string name) { return "`" + name.Replace("`", "``") + "`"; }
    }
}
