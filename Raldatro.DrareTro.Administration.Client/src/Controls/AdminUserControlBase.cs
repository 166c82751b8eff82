using System;
using System.ComponentModel;
using System.Windows.Forms;
using Raldatro.DrareTro;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Defines the functions that must be available in any user control contained within 
    /// <see cref="AdminUserControlBase"/> hosted in the main form's Content panel.
    /// </summary>
    public partial class AdminUserControlBase : UserControl
    {
        #region Fields

        private volatile bool _isDataInitialized;
        private volatile bool _isDataBound;
        private volatile bool _bindingData;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AdminUserControlBase()
        {
            InitializeComponent();
            getDataBgWorker.RunWorkerCompleted += 
                new RunWorkerCompletedEventHandler(this.getDataBgWorker_RunWorkerCompleted);
        }
        #endregion // Constructor

        #region Protected methods

        /// <summary>
        /// Called when the control is loaded it calls <see cref="OnContextChanged()"/> to inform
        /// any UI elements to load context data.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            OnContextChanged();
        }  
        #endregion // Protected methods

        #region Properties

        /// <summary>
        /// true when data has been retrieved
        /// </summary>
        public bool IsDataInitialized
        {
            get
            {
                return _isDataInitialized;
            }
        }
        
        /// <summary>
        /// true when data has been retrieved and databound
        /// </summary>
        public bool IsDataBound
        {
            get
            {
                return _isDataBound;
            }
        }
        /// <summary>
        /// true when data is being retrieved and databound
        /// </summary>
        public bool IsDataBinding
        {
            get
            {
                return _bindingData;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Starts the process of getting data asynchrously.
        /// </summary>
        public void GetDataAsync()
        {
            try
            {
                getDataBgWorker.RunWorkerAsync();
            }
            catch (System.InvalidOperationException)
            {
                
            }
        }
        /// <summary>
        /// Retrieves data synchronously.
        /// </summary>
        public void GetData()
        {
            GetDataInternal(true);
        }

        /// <summary>
        /// Retrieves data; the GetDataCompleted event is fired only when <paramref name="raiseEvent"/> is true.
        /// </summary>
        private void GetDataInternal(bool raiseEvent)
        {
            try
            {
                this.StatusDescription = String.Empty;
                this._isDataInitialized = false;
                OnGetData(EventArgs.Empty);
                this._isDataInitialized = true;
            }
            catch (Exception ex)
            {
                this.StatusDescription = MessageHandler.GetErrorDisplayText("Getting Data Failed", ex);
                this._isDataInitialized = false;
            }
            finally
            {
                if (raiseEvent)
                {
                    OnGetDataCompleted(EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Binds the retrieved data.
        /// </summary>
        public void DataBind()
        {
            DataBind(false);
        }
        /// <summary>
        /// Binds the retrieved data.
        /// </summary>
        /// <param name="forceLatest">if true the lastest data will be synchronously 
        /// retrieved prior to atempting to bind</param>
        public void DataBind(bool forceLatest)
        {
            lock (this)
            {
                if (_bindingData)
                {
                    return;
                }
                _bindingData = true;
            }
            
            _isDataBound = false;
            try
            {
                if (!IsDataInitialized || forceLatest)
                {
                    GetData();
                }
                if (!IsDataInitialized)
                {
                    throw new InvalidOperationException("Unable to DataBind. Data not initialized.");
                }
                OnDataBind(EventArgs.Empty);
                _isDataBound = true;
            }
            catch (Exception ex)
            {
                _isDataBound = false; 
                StatusDescription = MessageHandler.GetErrorDisplayText("Data Binding Failed", ex);
            }
            finally
            {
                lock (this)
                {
                    _bindingData = false;
                }
                this.OnDataBindCompleted(EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Asynchrously databinds to the retrieved data.
        /// </summary>
        public void DataBindAsync()
        {
            DataBindAsync(false);
        }
        /// <summary>
        /// Asynchrously databinds to the retrieved data.
        /// </summary>
        /// <param name="forceLatest">if true the lastest data will be retrieved 
        /// Asynchrously prior to attempting to bind</param>
        public void DataBindAsync(bool forceLatest)
        {
            lock (this)
            {
                if (_bindingData)
                {
                    return;
                }
            }
            
            if (!IsDataInitialized || forceLatest)
            {
                this.GetDataCompleted += new EventHandler<EventArgs>(this.AdminUserControlBase_GetDataCompleted);
                GetDataAsync();
            }
            else
            {
                DataBind(forceLatest);
            }
        }

        #region Event Handlers

        private void AdminUserControlBase_GetDataCompleted(object sender, EventArgs e)
        {
            this.GetDataCompleted -= new EventHandler<EventArgs>(this.AdminUserControlBase_GetDataCompleted);
            DataBind(false);
        }
        #endregion // Event Handlers

        #endregion //Public methods

        #region Events
        
        /// <summary>
        /// Occurs when data retrieval has completed.
        /// </summary>
        public event EventHandler<EventArgs> GetDataCompleted;
        
        /// <summary>
        /// Occurs when data retrieval has started.
        /// </summary>
        public event EventHandler<EventArgs> GetDataStarted;
        
        /// <summary>
        /// Occurs when data binding has completed.
        /// </summary>
        public event EventHandler<EventArgs> DataBindCompleted;
        
        /// <summary>
        /// Occurs when data binding has started.
        /// </summary>
        public event EventHandler<EventArgs> DataBindStarted;

        /// <summary>
        /// Occurs when the context changes for the admin control.
        /// </summary>
        public event EventHandler<ContextChangedEventArgs> ContextChanged;

        #endregion // Events

        #region Protected methods

        private string _statusDescription = string.Empty;

        /// <summary>
        /// Get or set the status description text.
        /// </summary>
        protected string StatusDescription
        {
            get
            {
                return _statusDescription;
            }
            set
            {
                _statusDescription = value;
            }
        }
        /// <summary>
        /// Called when data retrieval is starting. Invokes the <see cref="GetDataStarted"/> event.
        /// </summary>
        /// <param name="e">standard <see cref="EventArgs"/></param>
        protected virtual void OnGetData(EventArgs e)
        {
            if (GetDataStarted != null)
            {
                GetDataStarted(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Called when data retrieval has completed. Invokes the <see cref="GetDataCompleted"/> event.
        /// </summary>
        protected virtual void OnGetDataCompleted(EventArgs e)
        {
            if (GetDataCompleted != null)
            {
                GetDataCompleted(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Called when data is to be bound. It disables (<see cref="Control.Enabled"/>) 
        /// the control and sets the wait cursor (<see cref="Control.UseWaitCursor"/>). 
        /// It invokes the <see cref="DataBindStarted"/> event.
        /// </summary>
        protected virtual void OnDataBind(EventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new EmptyDelegate(delegate(){OnDataBind(e);}));
            }
            else
            {
                UseWaitCursor = true;
                Enabled = false;
                if (DataBindStarted != null)
                {
                    DataBindStarted(this, EventArgs.Empty);
                } 
            }
        }
        /// <summary>
        /// Called when data binding has completed. Enables the control (<see cref="Control.Enabled"/>) 
        /// and turns of the wait cursor (<see cref="Control.UseWaitCursor"/>). 
        /// It invokes the <see cref="DataBindCompleted"/> event.
        /// </summary>
        protected virtual void OnDataBindCompleted(EventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new EmptyDelegate(delegate(){OnDataBindCompleted(e);}));
            }
            else
            {
                UseWaitCursor = false;
                Enabled = true;
                OnContextChanged();
                if (DataBindCompleted != null)
                {
                    DataBindCompleted(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called when data acquisition in the background worker is completed.
        /// </summary>
        void getDataBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.OnGetDataCompleted(EventArgs.Empty);
        }
        /// <summary>
        /// Called when the background worker is starting to acquire data synchronously
        /// without raising the event.
        /// </summary>
        void getDataBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.GetDataInternal(false);
        }

        /// <summary>
        /// Called when the context changes and triggers the <see cref="ContextChanged"/> event.
        /// </summary>
        protected virtual void OnContextChanged(ContextChangedEventArgs e)
        {
            if (ContextChanged != null)
            {
                ContextChanged(this, e);
            }
        }
        #region Overrides

        /// <summary>
        /// Called when the context changes.
        /// </summary>
        protected virtual void OnContextChanged()
        {
            OnContextChanged(new ContextChangedEventArgs(false, false));
        }
        #endregion

        #endregion // Protected
        /// <summary>
        /// Refreshes the context in the admin control. 
        /// It calls <see cref="OnContextChanged()"/> method, wich refreshed UI elements.
        /// </summary>
        public void RefreshContext()
        {
            OnContextChanged();
        }
    }
}
