/*
 * Edits one server-to-server filter that is an IP address, a subnet or a domain name. OnDataBind
 * shows the panel that matches the bound filter's exact runtime type and fills its text boxes, and
 * the radio button handlers switch panels when the user picks another kind. IsValid parses only
 * the fields of the selected kind and marks bad ones through the error provider. OnApply builds a
 * new filter from those fields, swaps it into the configuration manager's collection and saves
 * that collection. Only the two-argument constructor supplies the configuration manager that
 * OnDataBind and OnApply read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Base;

using Raldatro.Net.Security;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public partial class S2SFilterPropertyPage : PropertyControl
    {
        S2SConfigurationManager _s2sConfigManager;
        IFilter _filter;

        public S2SFilterPropertyPage()
            : base(PropertyTypes.S2SFilter)
        {
            InitializeComponent();
        }

        public S2SFilterPropertyPage(S2SConfigurationManager configManager, IFilter filter)
            : base(PropertyTypes.S2SFilter)
        {
            this._s2sConfigManager = configManager;
            // _filter keeps the object passed in, while DataSource starts as that same object and
            // is replaced by OnApply.
            this.DataSource = this._filter = filter;

            InitializeComponent();
        }

        /// <summary>
        /// Reads DataSource, so after OnApply it returns the newly built filter rather than the
        /// constructor argument.
        /// </summary>
        public IFilter S2SFilter
        {
            get
            {
                return (IFilter)this.DataSource;
            }
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // When the manager does not allow filter edits, the whole page is disabled, but the
            // fields are still filled below.
            this.Enabled = this._s2sConfigManager.CanEditFilters;

            // Branches compare exact types with GetType, so a subclass of these filter types
            // matches none of them and leaves the controls unchanged. A null filter resets the
            // page to IP mode with an empty address.
            if (this.S2SFilter == null)
            {
                this.IPAddressRadioButton.Checked = true;
                this.IPAddressPanel.Visible = true;
                this.SubnetPanel.Visible = this.DomainPanel.Visible = false;
                this.IPAddressTextBox.Text = String.Empty;
            }
            else if (this.S2SFilter.GetType() == typeof(IPFilter))
            {
                this.IPAddressRadioButton.Checked = true;
                this.IPAddressPanel.Visible = true;
                this.SubnetPanel.Visible = this.DomainPanel.Visible = false;

                this.IPAddressTextBox.Text = ((IPFilter)this.S2SFilter).Value.ToString();
            }
            else if (this.S2SFilter.GetType() == typeof(IPSubnetFilter))
            {
                this.SubnetRadioButton.Checked = true;
                this.SubnetPanel.Visible = true;
                this.IPAddressPanel.Visible = this.DomainPanel.Visible = false;

                // The subnet is split across two boxes as the dotted text of its netmask and its
                // address.
                this.SubnetMaskTextBox.Text = ((IPSubnetFilter)this.S2SFilter).Value.Netmask.ToString();
                this.NetworkIdTextBox.Text = ((IPSubnetFilter)this.S2SFilter).Value.Address.ToString();
            }
            else if (this.S2SFilter.GetType() == typeof(DomainNameFilter))
            {
                this.DomainRadioButton.Checked = true;
                this.DomainPanel.Visible = true;
                this.SubnetPanel.Visible = this.IPAddressPanel.Visible = false;

                this.DomainTextBox.Text = ((DomainNameFilter)this.S2SFilter).Value;
            }
        }

        public override bool IsValid
        {
	        get 
	        {
                // Starts from the base result, and each check below can only lower it. Text in the
                // hidden panels is ignored.
                bool valid = base.IsValid;

                try
                {
                    if (this.IPAddressRadioButton.Checked)
                    {
                        IPAddress ip;

                        if (!IPAddress.TryParse(this.IPAddressTextBox.Text, out ip))
                        {
                            valid = false;

                            this.FilterErrorProvider.SetError(this.IPAddressTextBox, "Invalid IP Address format.");
                        }
                    }
                    else if (this.SubnetRadioButton.Checked)
                    {
                        IPAddress networkIP;

                        // Network id and mask are checked separately, so both boxes can show an
                        // error at the same time.
                        if (!IPAddress.TryParse(this.NetworkIdTextBox.Text, out networkIP))
                        {
                            valid = false;

                            this.FilterErrorProvider.SetError(this.NetworkIdTextBox, "Invalid Network Id format.");
                        }
                        
                        IPAddress netmask;

                        if (!IPAddress.TryParse(this.SubnetMaskTextBox.Text, out netmask))
                        {
                            valid = false;

                            this.FilterErrorProvider.SetError(this.SubnetMaskTextBox, "Invalid Subnet Mask format.");
                        }
                    }
                    else
                    {
                        JabberID domainName;

                        // Domain text must parse as a JabberID. If no radio button is checked,
                        // this branch leaves valid unchanged.
                        if (this.DomainRadioButton.Checked && !JabberID.TryParse(this.DomainTextBox.Text, out domainName))
                        {
                            valid = false;

                            this.FilterErrorProvider.SetError(this.DomainTextBox, "Invalid Domain format.");
                        }                        
                    }
                }
                catch (Exception)
                {                    
                    // Any exception from parsing marks the page invalid and puts the error on the
                    // Filter Type label.
                    valid = false;

                    this.FilterErrorProvider.SetError(this.label1, "Invalid Filter Criteria.");
                }

                return valid;
	        }
        }

        public override void OnApply()
        {
            // Every branch below that does not throw overwrites this value.
            IFilter filter = (IFilter)this.DataSource;

            if (this.IPAddressRadioButton.Checked)
            {
                // IPAddress.Parse throws on bad text, and these calls sit outside the try, so
                // OnApply expects IsValid to have passed first.
                filter = new IPFilter();
                ((IPFilter)filter).Value = IPAddress.Parse(this.IPAddressTextBox.Text);
            }
            else if (this.SubnetRadioButton.Checked)
            {
                filter = new IPSubnetFilter();
                IPSubnet ipSubnet = new IPSubnet(
                    IPAddress.Parse(this.NetworkIdTextBox.Text),
                    IPAddress.Parse(this.SubnetMaskTextBox.Text));
                ((IPSubnetFilter)filter).Value = ipSubnet;
            }
            else if (this.DomainRadioButton.Checked)
            {
                filter = new DomainNameFilter();
                ((DomainNameFilter)filter).Value = this.DomainTextBox.Text;
            }
            else
            {
                throw new ArgumentException("Must select a Filter Type.");
            }

            try
            {
                FilterAction action;
                // The new filter takes the action reported for the stored collection.
                FilterCollection filters = _s2sConfigManager.GetFilters(out action);

                // The lookup runs only when the page is bound to an existing filter. For a new
                // filter, the filter is added and nothing is replaced.
                IFilter oldFilter = (this.S2SFilter != null
                    ? filters.Find(this.IsSameAsFilter)
                    : null);

                if (oldFilter != null)
                {
                    filters.Remove(oldFilter);
                }

                filter.Action = action;
                // Updating DataSource means a second Apply finds this filter as the one to
                // replace, because IsSameAsFilter compares against S2SFilter.
                this.DataSource = filter;
                filters.Add((IFilter)this.DataSource);

                // A Deny collection is saved as Deny. Otherwise it is saved as Allow if it holds
                // at least one Allow filter, and with action value 0 if it holds none.
                if (action == FilterAction.Deny)
                {
                    this._s2sConfigManager.SaveFilters(filters, FilterAction.Deny);
                }
                else if (filters.GetFilters(FilterAction.Allow).Count > 0)
                {
                    this._s2sConfigManager.SaveFilters(filters, FilterAction.Allow);
                }
                else
                {
                    this._s2sConfigManager.SaveFilters(filters, 0);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError(this, "An error occurred while attempting to save the selected filter.", ex);
            }
        }

        /// <summary>
        /// Predicate for FilterCollection.Find. A filter matches the bound filter only when its
        /// action, value and concrete type are all equal.
        /// </summary>
        private bool IsSameAsFilter(IFilter filter)
        {
            return (filter.Action == this.S2SFilter.Action
                && filter.Value.Equals(this.S2SFilter.Value)
                && filter.GetType() == this.S2SFilter.GetType());
        }

        /// <summary>
        /// All three panels sit at the same location. Each handler shows its own panel and hides
        /// the other two while its button is checked.
        /// </summary>
        private void IPAddressRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.IPAddressPanel.Visible = this.IPAddressRadioButton.Checked;
            this.SubnetPanel.Visible = this.DomainPanel.Visible = !this.IPAddressRadioButton.Checked;
        }

        private void SubnetRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.SubnetPanel.Visible = this.SubnetRadioButton.Checked;
            this.IPAddressPanel.Visible = this.DomainPanel.Visible = !this.SubnetRadioButton.Checked;
        }

        private void DomainRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.DomainPanel.Visible = this.DomainRadioButton.Checked;
            this.SubnetPanel.Visible = this.IPAddressPanel.Visible = !this.DomainRadioButton.Checked;
        }
    }
}
