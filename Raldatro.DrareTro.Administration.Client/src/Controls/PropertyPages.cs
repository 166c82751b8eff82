/*
 * Hosts several property controls as tabs and acts as one property control over them, keyed by
 * each child's PropertyType. Validation and the OK, Apply and Cancel actions are passed on to
 * every child. Fetching data starts an asynchronous fetch on every child, then blocks until each
 * one reports completion through a shared counter and ManualResetEvent. Binding then binds each
 * child in turn. Loading starts an asynchronous bind unless one is already running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public partial class PropertyPages : PropertyControl
    {
        /// <summary>
        /// One entry per page type, so each child added must have a distinct PropertyType.
        /// </summary>
        Dictionary<PropertyTypes, PropertyControl> _propertyControls =
            new Dictionary<PropertyTypes, PropertyControl>();

        //Data Retrieval Synchronization
        int _getDataOnChildrenCompletedCount = 0;
        int _childControlCount = 0;
        /// <summary>
        /// Starts unsignaled and is reused across fetches: OnGetData sets or resets it before
        /// waiting, and the last completing child sets it.
        /// </summary>
        ManualResetEvent _getDataOnChildrenCompleted = new ManualResetEvent(false);

        public PropertyPages()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Wraps the control in a new tab that it fills and registers it by type; Dictionary.Add
        /// throws ArgumentException if a page of the same PropertyType was already added.
        /// </summary>
        public void AddPropertyPage(string title, PropertyControl control)
        {
            TabPage page = new TabPage(title);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabControl.TabPages.Add(page);
            _propertyControls.Add(control.PropertyType, control);
        }
        public int PageCount
        {
            get { return tabControl.TabPages.Count; } 
        }
        /// <summary>
        /// Takes the largest preferred width and height over all children separately, then pads by
        /// 10 wide and 20 high; e.g. children of 300x200 and 250x260 give 310x280, and no children
        /// give 10x20.
        /// </summary>
        private Size getMinimumSize()
        {
            Size result = new Size(0, 0);
            foreach(PropertyControl child in _propertyControls.Values)
            {
                result.Height = Math.Max(result.Height, child.PreferredSize.Height);
                result.Width = Math.Max(result.Width, child.PreferredSize.Width);
            }
            result.Height += 20;
            result.Width += 10;
            return result;
        }

        /// <summary>
        /// Throws KeyNotFoundException when no page of that type was added.
        /// </summary>
        public PropertyControl GetPage(PropertyControl.PropertyTypes propertyPageType)
        {
            return _propertyControls[propertyPageType];
        }

        #region PropertyControl Members

        public override bool IsValid
        {
            get
            {
                // The result is the base check combined with every child's check.
                bool ok = base.IsValid;
                try
                {
                    // Validate All of the PropertyPage Controls:
                    foreach (PropertyControl page in _propertyControls.Values)
                    {
                        if (!page.IsValid)
                        {
                            // The throw ends the loop at the first invalid child, and the catch
                            // turns it into false.
                            throw new Exception("Invalid Control Data");
                        }
                    }
                }
                catch (Exception)
                {
                    ok = false;
                }
                return ok;
            }
        }

        /// <summary>
        /// Each of these three actions is passed to the children in dictionary enumeration order.
        /// </summary>
        public override void OnCancel()
        {
            foreach (PropertyControl page in _propertyControls.Values)
            {
                page.OnCancel();
            }
        }

        public override void OnOk()
        {
            foreach (PropertyControl page in _propertyControls.Values)
            {
                page.OnOk();
            }
        }

        public override void OnApply()
        {
            foreach (PropertyControl page in _propertyControls.Values)
            {
                page.OnApply();
            }
        }
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            // Both counters are reset on every call because the same object can be fetched again.
            _childControlCount = _propertyControls.Count;
            _getDataOnChildrenCompletedCount = 0;

            // With no children no completion callback will ever run, so the event is signalled
            // here or WaitOne below would block forever.
            if(_childControlCount == 0)
            {
                // No children controls to retrieve data from...
                _getDataOnChildrenCompleted.Set();
            }
            else
            {   // Take heed since we are recycling this object;
                // Clears a signal left over from an earlier fetch, which would otherwise let
                // WaitOne return at once.
                _getDataOnChildrenCompleted.Reset();
            }
            foreach (PropertyControl ctl in _propertyControls.Values)
            {
                // Monitor how many children controls have completed their data grabs:
                ctl.GetDataCompleted += ctl_GetDataCompleted;
                // The handler is attached before the fetch starts, so a child that completes
                // quickly is still counted.
                ctl.GetDataAsync();
            }
            // Blocks the calling thread until every child has completed.
            _getDataOnChildrenCompleted.WaitOne(); // Wait for child controls to complete data grab
        }
        /// <summary>
        /// The handler detaches itself so a later OnGetData, which attaches it again, never counts
        /// the same child twice.
        /// </summary>
        void ctl_GetDataCompleted(object sender, EventArgs e)
        {
            // Unhitch
            ((PropertyControl)sender).GetDataCompleted -= ctl_GetDataCompleted;
            // Interlocked keeps the count exact when children complete on different threads; with
            // 3 children the increments return 1, 2 and 3, and only the third sets the event.
            if (Interlocked.Increment(ref _getDataOnChildrenCompletedCount) == 
                _childControlCount)
            {   // Once all children are complete, this one is done.
                _getDataOnChildrenCompleted.Set(); 
            }
        }
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
            foreach (PropertyControl ctl in _propertyControls.Values)
            {
                // Children are bound only after the base bind has run.
                ctl.DataBind(false);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!IsDataBinding)
            {
                // Starts a bind only if one is not already in progress, before the base load runs.
                DataBindAsync(true);
            }
            base.OnLoad(e);
        }
        #endregion
    }
}
