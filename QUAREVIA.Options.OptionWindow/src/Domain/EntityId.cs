namespace QUAREVIA.Options.OptionWindow.Domain
{ 
	using System;

	using QUAREVIA.Framework.Core.Utility;
	using QUAREVIA.Framework.Domain.DataContract;

	/// <summary>
	/// Class that is used as identity of entity.
	/// All business logic, classes and domain objects depend on this identity for book-keeping and fetching.
	/// </summary>
	public abstract class EntityId : IArchiveSerializable
	{
		#region IArchiveSerializable Members

		/// <summary>
		/// Format is a version byte followed by the Guid's 16 bytes as a counted array; Deserialize
		/// reads them in the same order.
		/// </summary>
		public void Serialize(IBitWriter archive)
		{
			archive.WriteByte(SERIALIZATION_VERSION);
			archive.WriteCountedByteArray(_id.ToByteArray());
		}

		public void Deserialize(IBitReader archive)
		{
			byte serializationVersion = archive.ReadByte();
			if (serializationVersion == SERIALIZATION_VERSION)
			{
				_id = new Guid(archive.ReadCountedByteArray());
			}
			else
			{
				// This branch assigns no id, so the instance keeps whatever id it already had.
				QUAREVIAUtils.Verify(false, "Not supported serialization version {0} of type {1}.", serializationVersion, typeof(EntityId));
			}
		}

		#endregion

		#region protected constructors

		/// <summary>
		/// Copy constructors.
		/// </summary>
		/// <param name="entityId"></param>
		protected EntityId(EntityId entityId)
		{
			_id = entityId._id;
		}

		/// <summary>
		/// Instantiates a new id object and generates a new id guid.
		/// </summary>
		protected EntityId()
		{
			_id = Guid.NewGuid();
		}


		protected EntityId(Guid id)
		{
			this._id = id;
		}

		protected EntityId(IBitReader archive)
		{
			Deserialize(archive);
		}

		#endregion

		#region public methods and properties

		public static bool operator ==(EntityId left, EntityId right)
		{
			// Static Equals treats two nulls as equal and one null as unequal before calling the
			// override.
			return Equals(left, right);
		}

		public static bool operator !=(EntityId left, EntityId right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// Ids of different subclasses never compare equal, even when they hold the same Guid.
			if (GetType() != obj.GetType())
				return false;

			EntityId entityId = (EntityId)obj;
			return _id == entityId._id;
		}

		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}

		public override string ToString()
		{
			return _id.ToString();
		}

		#endregion

		#region variable definition

		private Guid _id;

		private const byte SERIALIZATION_VERSION = 0x00;

		#endregion

	}
}
