/*
 * A drop-down for choosing an order fill effect. Its items are rebuilt from the current position
 * tracking type and from whether the automatic effect is offered. Each setter stores its value
 * only when that value changes, and then calls updateComboBox. That method clears the list,
 * refills it from the tracking utility, and tries to restore the previous selection, falling back
 * to a default. Each item keeps its enum value in Tag and gets its label from the order graphics
 * service. The control is hidden while the tracking type is PositionTrackingTypeNone.
 */
using System.Collections.Generic;
using QUAREVIA.Framework.UI.Controls.ComboBox;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;

namespace QUAREVIA.Market.UI.Widget.SpreadMatrix.TradingControls {
	internal sealed class OrderFillEffectComboBox : DropDownList {
		private readonly IOrderGraphics _orderGraphics;
		private readonly IOrdPosTrkUtility _ordPosTrkUtility;
		private bool _showAutomaticOrderFillEffect;
		private PositionTrackingType _positionTrackingType;

		public OrderFillEffectComboBox(IOrderGraphics orderGraphics, IOrdPosTrkUtility ordPosTrkUtility) {
			_orderGraphics = orderGraphics;
			_ordPosTrkUtility = ordPosTrkUtility;
			_showAutomaticOrderFillEffect = false;
			_positionTrackingType = PositionTrackingType.PositionTrackingTypeNone;
			updateComboBox();
		}

		/// <summary>
		/// With no selection this returns OrderFillEffectNone; otherwise it casts the enum value
		/// stored in the selected item's Tag.
		/// </summary>
		public OrderFillEffect GetSelectedOrderFillEffect() => (SelectedIndex < 0) ? OrderFillEffect.OrderFillEffectNone : (OrderFillEffect)((ComboBoxItem)SelectedItem).Tag;

		public void SetSelectedOrderFillEffect(OrderFillEffect orderFillEffect) {
			if (Items.Count == 0)
				return;
			ComboBoxItem item = null;
			foreach (ComboBoxItem i in Items) {
				if ((OrderFillEffect)i.Tag == orderFillEffect) {
					item = i;
					break;
				}
			}
			// If no item matches the requested value, the first item is selected instead; an empty
			// list has already returned above.
			base.SelectedItem = item ?? Items[0];
		}

		public void SetPositionTrackingType(PositionTrackingType positionTrackingType) {
			if (_positionTrackingType == positionTrackingType)
				return;
			_positionTrackingType = positionTrackingType;
			updateComboBox();
		}

		public void ShowAutomaticOrderFillEffect(bool showAutomaticOrderFillEffect) {
			if (_showAutomaticOrderFillEffect == showAutomaticOrderFillEffect)
				return;
			_showAutomaticOrderFillEffect = showAutomaticOrderFillEffect;
			updateComboBox();
		}

		private void updateComboBox() {
			// The selection is read before Items.Clear, so the previous choice can be reapplied
			// once the list is rebuilt.
			OrderFillEffect selectedOrderFillEffect = GetSelectedOrderFillEffect();
			Items.Clear();
			Visible = _positionTrackingType != PositionTrackingType.PositionTrackingTypeNone;
			// If the utility is null, the list stays empty and SetSelectedOrderFillEffect then
			// returns without selecting anything.
			IEnumerable<OrderFillEffect> availableOrderFillEffects = _ordPosTrkUtility?.GetAvailableOrderFillEffectValues(_positionTrackingType, _showAutomaticOrderFillEffect) ?? new OrderFillEffect[0];
			foreach (OrderFillEffect orderFillEffect in availableOrderFillEffects)
				Items.Add(new ComboBoxItem() { Tag = orderFillEffect, Text = _orderGraphics.GetOrderFillEffectName(orderFillEffect) });
			OrderFillEffect defaultOrderFillEffect = _showAutomaticOrderFillEffect ? OrderFillEffect.OrderFillEffectAutomatic : OrderFillEffect.OrderFillEffectNetting;
			// For example, if the previous choice was Automatic and automatic is now hidden,
			// Netting is requested instead; if Netting is absent, the first item wins.
			SetSelectedOrderFillEffect((selectedOrderFillEffect == OrderFillEffect.OrderFillEffectNone) || ((selectedOrderFillEffect == OrderFillEffect.OrderFillEffectAutomatic) && !_showAutomaticOrderFillEffect) ? defaultOrderFillEffect : selectedOrderFillEffect);
		}
	}
}
