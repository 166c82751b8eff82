using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;

namespace QUAREVIA.Market.Service.ColumnManagerContract.Column
{
    /// <summary>
    /// Named column kind. Equality is by name alone, so a name read back from text compares equal
    /// to the static instance of the same name.
    /// </summary>
    [TypeConverter(typeof(OrderEntityTypeConverter))]
    public sealed class OrderEntityType
    {
        public static readonly OrderEntityType GatewayOrderId = new OrderEntityType("GatewayOrderId", true);
        public static readonly OrderEntityType Account = new OrderEntityType("Account", true);
        public static readonly OrderEntityType Symbol = new OrderEntityType("Symbol", true);
        public static readonly OrderEntityType Side = new OrderEntityType("Side", true);
        public static readonly OrderEntityType Type = new OrderEntityType("Type", true);
        public static readonly OrderEntityType Size = new OrderEntityType("Size", true);
        public static readonly OrderEntityType RemainingSize = new OrderEntityType("RemainingSize", true);
        public static readonly OrderEntityType Status = new OrderEntityType("Status", true);
        public static readonly OrderEntityType Duration = new OrderEntityType("Duration", true);
        public static readonly OrderEntityType PlaceTime = new OrderEntityType("PlaceTime", true);
        public static readonly OrderEntityType LastFillTime = new OrderEntityType("LastFillTime", true);
        public static readonly OrderEntityType AlgoStrategy = new OrderEntityType("AlgoStrategy", true);
        public static readonly OrderEntityType Fcm = new OrderEntityType("Fcm", true);
        public static readonly OrderEntityType SpeculationType = new OrderEntityType("SpeculationType", true);
        public static readonly OrderEntityType FillEffect = new OrderEntityType("FillEffect", true);

        /// <summary>
        /// This must stay after the static fields. Static initializers run in textual order, and
        /// moving it up would fill the array with nulls.
        /// </summary>
        private static readonly OrderEntityType[] _staticTypes =
        {
            GatewayOrderId, Account, Symbol, Side, Type, Size, RemainingSize, Status, Duration, PlaceTime, LastFillTime,
            AlgoStrategy, Fcm, SpeculationType, FillEffect
        };

        private OrderEntityType(string orderEntityTypeName, bool isStatic)
        {
            OrderEntityTypeName = orderEntityTypeName;
            IsStatic = isStatic;
        }

        public string OrderEntityTypeName { get; private set; }
        public bool IsStatic { get; private set; }

        /// <summary>
        /// Known names return the shared static instance. Any other name gets a new non-static
        /// instance on every call.
        /// </summary>
        public static OrderEntityType FromName(string orderEntityTypeName)
        {
            return _staticTypes.FirstOrDefault(type => type.OrderEntityTypeName == orderEntityTypeName)
                ?? new OrderEntityType(orderEntityTypeName, false);
        }

        public override bool Equals(object obj) => obj is OrderEntityType other && other.OrderEntityTypeName == OrderEntityTypeName;
        public override int GetHashCode() => OrderEntityTypeName.GetHashCode();
        public override string ToString() => OrderEntityTypeName;
        /// <summary>
        /// This goes through object.Equals, so two nulls compare equal and null against a value is
        /// unequal without throwing.
        /// </summary>
        public static bool operator ==(OrderEntityType left, OrderEntityType right) => Equals(left, right);
        public static bool operator !=(OrderEntityType left, OrderEntityType right) => !Equals(left, right);
    }

    /// <summary>
    /// Lets string settings bind to OrderEntityType. Only strings are accepted, matching
    /// CanConvertFrom.
    /// </summary>
    internal sealed class OrderEntityTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => OrderEntityType.FromName((string)value);
    }
}

namespace QUAREVIA.Market.Service.ColumnManagerContract
{
    public enum TcaMetricType { None, Slippage, Latency, Participation }

    public interface IOrderEntityMetadataProvider
    {
        IDictionary<ColumnTypeId, string> OrderEntityData { get; }
        TcaMetricType GetTcaMetricType(ColumnTypeId orderEntityTypeId);
        Guid GetTcaStudyTypeId(ColumnTypeId orderEntityTypeId);
    }
}

namespace QUAREVIA.Framework.Service.EnablementsContract
{
    public interface IEnablementProvider
    {
        bool IsEnabled(string enablementName);
        event EventHandler EnablementChanged;
    }
}
