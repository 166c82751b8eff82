using System;
using System.Data;

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// Typed DataSet holding one Subscribers table with two string columns.
	/// </summary>
	public class PresenceSubscribers : DataSet
	{
		private readonly SubscribersDataTable _subscribers = new SubscribersDataTable();

		public PresenceSubscribers() : base("PresenceSubscribers")
		{
			Tables.Add(_subscribers);
		}

		public SubscribersDataTable Subscribers
		{
			get { return _subscribers; }
		}

		public class SubscribersDataTable : DataTable
		{
			public SubscribersDataTable() : base("Subscribers")
			{
				Columns.Add("ServerID", typeof(string));
				Columns.Add("SubscriberJID", typeof(string));
			}

			public SubscribersRow NewSubscribersRow()
			{
				return (SubscribersRow)NewRow();
			}

			public void AddSubscribersRow(SubscribersRow row)
			{
				Rows.Add(row);
			}

			/// <summary>
			/// This override and NewRowFromBuilder make NewRow create SubscribersRow, so the cast
			/// in NewSubscribersRow holds.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(SubscribersRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new SubscribersRow(builder);
			}
		}

		public class SubscribersRow : DataRow
		{
			internal SubscribersRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ServerID
			{
				// Casting a DBNull value to string throws InvalidCastException, and these columns
				// allow nulls.
				get { return (string)this["ServerID"]; }
				set { this["ServerID"] = value; }
			}

			public string SubscriberJID
			{
				get { return (string)this["SubscriberJID"]; }
				set { this["SubscriberJID"] = value; }
			}
		}
	}
}
