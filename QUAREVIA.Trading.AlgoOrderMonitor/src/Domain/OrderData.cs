using System;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Domain
{
    /// <summary>
    /// Value identity of an order, by ClientOrderId with ordinal comparison. It is used inside
    /// Tuple dictionary keys, so Equals and GetHashCode must stay consistent. Two ids with null
    /// ClientOrderId are equal and both hash to 0.
    /// </summary>
    public sealed class OrderId : IEquatable<OrderId>
    {
        public OrderId(string clientOrderId)
        {
            ClientOrderId = clientOrderId;
        }

        public string ClientOrderId { get; private set; }

        public bool Equals(OrderId other) => !ReferenceEquals(other, null) && ClientOrderId == other.ClientOrderId;
        public override bool Equals(object obj) => Equals(obj as OrderId);
        public override int GetHashCode() => ClientOrderId == null ? 0 : ClientOrderId.GetHashCode();
        public override string ToString() => ClientOrderId;
        /// <summary>
        /// The operators go through static object.Equals. That handles null on either side and then
        /// calls the overridden Equals, and it avoids the recursion that == would cause inside
        /// Equals.
        /// </summary>
        public static bool operator ==(OrderId left, OrderId right) => Equals(left, right);
        public static bool operator !=(OrderId left, OrderId right) => !Equals(left, right);
    }

    /// <summary>
    /// Identity of one added order entity (column). It is a fresh Guid per add, so it is unique
    /// even when two entities share a column type.
    /// </summary>
    public sealed class OrderEntityId : IEquatable<OrderEntityId>
    {
        public OrderEntityId(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }

        public bool Equals(OrderEntityId other) => !ReferenceEquals(other, null) && Id == other.Id;
        public override bool Equals(object obj) => Equals(obj as OrderEntityId);
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Id.ToString();
        public static bool operator ==(OrderEntityId left, OrderEntityId right) => Equals(left, right);
        public static bool operator !=(OrderEntityId left, OrderEntityId right) => !Equals(left, right);
    }

    public enum OrderEntityDataType
    {
        String,
        Integer,
        Decimal,
        NullableDouble,
        Enumeration,
        DateTime,
        NullableLong,
        NullableBoolean
    }

    public sealed class OrderEntityTypeSpecification
    {
        public OrderEntityTypeSpecification(string longName, string shortName, OrderEntityDataType orderEntityDataType, bool isSortable)
        {
            LongName = longName;
            ShortName = shortName;
            OrderEntityDataType = orderEntityDataType;
            IsSortable = isSortable;
        }

        public string LongName { get; private set; }
        public string ShortName { get; private set; }
        public OrderEntityDataType OrderEntityDataType { get; private set; }
        public bool IsSortable { get; private set; }
    }

    public enum SortingCriterion
    {
        Account,
        Symbol,
        PlaceTime,
        Status,
        Type,
        Side,
        Size,
        LastFillTime
    }

    public enum SortingOrder
    {
        Ascending,
        Descending
    }

    public sealed class OrderSortingData : IEquatable<OrderSortingData>
    {
        public OrderSortingData(SortingCriterion sortingCriterion, SortingOrder sortingOrder)
        {
            SortingCriterion = sortingCriterion;
            SortingOrder = sortingOrder;
        }

        public SortingCriterion SortingCriterion { get; private set; }
        public SortingOrder SortingOrder { get; private set; }

        public bool Equals(OrderSortingData other) => !ReferenceEquals(other, null) && SortingCriterion == other.SortingCriterion && SortingOrder == other.SortingOrder;
        public override bool Equals(object obj) => Equals(obj as OrderSortingData);
        /// <summary>
        /// 397 spreads the criterion before the XOR with the order. For example, Symbol (1) with
        /// Descending (1) gives 397 ^ 1 = 396.
        /// </summary>
        public override int GetHashCode() => ((int)SortingCriterion * 397) ^ (int)SortingOrder;
        public override string ToString() => SortingCriterion + " " + SortingOrder;
    }

    public sealed class OrderFilterData : IEquatable<OrderFilterData>
    {
        public OrderFilterData(AccountCollection accountCollection, string symbol, DateTime? startDate, DateTime? endDate, OrderStatus orderStatus)
        {
            AccountCollection = accountCollection;
            Symbol = symbol;
            StartDate = startDate;
            EndDate = endDate;
            OrderStatus = orderStatus;
        }

        public AccountCollection AccountCollection { get; private set; }
        public string Symbol { get; private set; }
        public DateTime? StartDate { get; private set; }
        public DateTime? EndDate { get; private set; }
        public OrderStatus OrderStatus { get; private set; }

        public bool Equals(OrderFilterData other)
        {
            // Static object.Equals treats two null AccountCollections as equal; otherwise
            // AccountCollection's own Equals decides. Nullable dates are equal when both are null.
            return !ReferenceEquals(other, null) && Equals(AccountCollection, other.AccountCollection) && Symbol == other.Symbol
                && StartDate == other.StartDate && EndDate == other.EndDate && OrderStatus == other.OrderStatus;
        }

        public override bool Equals(object obj) => Equals(obj as OrderFilterData);
        /// <summary>
        /// The hash ignores accounts and dates. That still agrees with Equals, which requires equal
        /// Symbol and OrderStatus. A null Symbol hashes like an empty one, and Equals still tells
        /// them apart.
        /// </summary>
        public override int GetHashCode() => (Symbol ?? string.Empty).GetHashCode() ^ (int)OrderStatus;
        public override string ToString() => string.Format("Accounts: {0}; Symbol: {1}; Start: {2}; End: {3}; Status: {4}", AccountCollection, Symbol, StartDate, EndDate, OrderStatus);
    }
}

namespace QUAREVIA.Trading.AlgoOrderMonitor.Domain.Exception
{
    using QUAREVIA.Framework.Domain.DataContract.Exceptions;

    public static class ExceptionUtility
    {
        public static System.Exception Create(string format, params object[] args)
        {
            // string.Format throws FormatException when format refers to more arguments than are
            // given.
            return new QUAREVIAException(string.Format(format, args));
        }

        public static void Verify(bool condition, string format, params object[] args)
        {
            if (!condition)
                throw Create(format, args);
        }

        public static void EnsureNotNull(object value, string format, params object[] args)
        {
            // The prefix is joined before formatting, so placeholders in format still resolve
            // against args.
            Verify(value != null, "Value cannot be null: " + format, args);
        }

        public static void EnsureArgumentNotNull(object argument, string argumentName)
        {
            // Throws the platform ArgumentNullException, not QUAREVIAException, so callers can
            // tell argument errors apart.
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }
    }
}
