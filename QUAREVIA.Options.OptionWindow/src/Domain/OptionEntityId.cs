/*
 * Typed entity identifier for an option entity; the Guid constructor can only be used inside this
 * assembly.
 */
using System;
using QUAREVIA.Framework.Domain.DataContract;

namespace QUAREVIA.Options.OptionWindow.Domain
{
	public sealed class OptionEntityId : EntityId
	{
		public OptionEntityId() { }

		public OptionEntityId(IBitReader archive) : base(archive) { }

		public OptionEntityId(EntityId optionEntityId) : base(optionEntityId) { }

		internal OptionEntityId(Guid id) : base(id) { }
	}
}
