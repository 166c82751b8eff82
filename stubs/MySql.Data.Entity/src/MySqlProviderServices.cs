// Stand-in for MySql.Data.Entity's provider services for .NET's own Entity Framework (System.Data.Entity): the provider
// manifest of the column types the archive's tables use, and MySQL commands for the command trees of MySqlSqlGenerator.
using System;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;
using MySql.Data.MySqlClient;

namespace MySql.Data.Entity
{
    public sealed class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        /// <summary>
        /// The token is fixed and the connection is not read, where MySql.Data.Entity derives it
        /// from the server's version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) { return MySqlProviderManifest.Token; }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) { return new MySqlProviderManifest(); }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new MySqlCommand();
            Type[] columnTypes;
            command.CommandText = new MySqlSqlGenerator(command.Parameters).Generate(commandTree, out columnTypes);
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key });
            }
            return CreateCommandDefinition(new MySqlEntityCommand(command, columnTypes));
        }
    }

    /// <summary>The store types of the archive's tables: int, bool (BOOLEAN), datetime, varchar(n), longtext.</summary>
    sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public const string Token = "5.0";

        const string Xml = @"<ProviderManifest Namespace=""MySql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""datetime"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions><Precision DefaultValue=""0"" Constant=""true"" /></FacetDescriptions>
    </Type>
    <Type Name=""varchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""65535"" DefaultValue=""255"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""longtext"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""2147483647"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        public MySqlProviderManifest() : base(XmlReader.Create(new StringReader(Xml))) { }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            PrimitiveType edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            Facet maxLength;
            if (edmType.PrimitiveTypeKind == PrimitiveTypeKind.String)
            {
                return storeType.EdmType.Name == "varchar" && storeType.Facets.TryGetValue("MaxLength", false, out maxLength)
                    ? TypeUsage.CreateStringTypeUsage(edmType, true, false, (int)maxLength.Value)
                    : TypeUsage.CreateStringTypeUsage(edmType, true, false);
            }
            return edmType.PrimitiveTypeKind == PrimitiveTypeKind.DateTime ? TypeUsage.CreateDateTimeTypeUsage(edmType, null) : TypeUsage.CreateDefaultTypeUsage(edmType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            switch (((PrimitiveType)edmType.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int"]);
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["bool"]);
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["datetime"]);
                case PrimitiveTypeKind.String: return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["longtext"]);
                default: throw new NotSupportedException("No MySQL type for " + edmType.EdmType.Name + ".");
            }
        }

        /// <summary>
        /// Every information type throws here; MySql.Data.Entity supplies the store schema
        /// definition and mapping.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException("No store schema information (" + informationType + ").");
        }
    }
}
