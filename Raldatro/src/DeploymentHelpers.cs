using System;
using System.Xml.Serialization;

namespace Raldatro
{
    /// <summary>
    /// This attribute allows you to associate an enum value with its parent enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class ParentStageAttribute : Attribute
    {
        #region Constructors
        /// <summary>
        /// parentValue is converted to parentType's member; a value not defined in that enum still
        /// yields an enum object holding the raw number.
        /// </summary>
        public ParentStageAttribute(Type parentType, int parentValue)
        {
            // Throws ArgumentException if parentType is not an enum type.
            Parent = (Enum)Enum.ToObject(parentType, parentValue);
        }
        #endregion

        #region Properties
        public Enum Parent { get; set; }
        #endregion
    }
    
    /// <summary>
    /// This attribute allows you to associate a member with the enum type of its sub-stages.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RelatedSubStagesAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// The type is stored as given; nothing checks that it is an enum.
        /// </summary>
        public RelatedSubStagesAttribute(Type subStageEnumType)
        {
            SubStageEnumType = subStageEnumType;
        }

        #endregion

        #region Properties

        public Type SubStageEnumType { get; set; }

        #endregion
    }


    /// <summary>
    /// SubStageStep, Success and Text can only be set through the constructors; Message stays
    /// settable by any holder.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// With this constructor Success is false and SubStageStep and Text are null.
        /// </summary>
        public StatusEventArgs()
        {
        }

        public StatusEventArgs(bool success, Enum subStageStep)
            : this()
        {
            Success = success;
            SubStageStep = subStageStep;
        }

        /// <summary>
        /// The text goes into Text, not Message, which stays null.
        /// </summary>
        public StatusEventArgs(bool success, Enum subStageStep, string text)
            : this(success, subStageStep)
        {
            Text = text;
        }
        #endregion

        #region Properties

        public string Message { get; set; }

        /// <summary>
        /// The sub-stage step this status refers to.
        /// </summary>
        public Enum SubStageStep
        {
            get;
            private set;
        }

        /// <summary>
        /// For Reports associated with the last Step (end) this is the status passed.
        /// </summary>
        public bool Success
        {
            get;
            private set;
        }

        /// <summary>
        /// Text describing the status.
        /// </summary>
        public string Text
        {
            get;
            private set;
        }

        #endregion
    }

    /// <summary>
    /// Classes that implement this interface can be controlled (i.e., state can be managed).
    /// </summary>
    public interface IControllable
    {
        /// <summary>
        /// Indicates that the system should continue from a Paused state.
        /// </summary>
        void Continue();

        /// <summary>
        /// Indicates that the system should pause itself.
        /// </summary>
        void Pause();

        /// <summary>
        /// Indicates that execution of the System should start.
        /// </summary>
        void Start();

        /// <summary>
        /// Indicates that execution of the System should stop.
        /// </summary>
        void Stop();
    }

    public interface IDeployable
    {
        /// <summary>
        /// This function should put the system into the state indicated by an Installed bool setting.
        /// It is expected that the entity performing its duties will therefore install or uninstall the
        /// product depending upon this setting.
        /// </summary>
        void Install();

        /// <summary>
        /// Place the system in an appropriate state for testing.
        /// This should involve stoping services, etc.
        /// Implementation will vary (perhaps SOAP calls, kernal mode drivers, etc)
        /// </summary>
        void Prepare();

        /// <summary>
        /// This should start uninstalling or installing procedures.
        /// Recall, the Is Uninstall and Is Install properties should be used to determine
        /// which operation to perform. 
        /// </summary>
        void Start();

        /// <summary>
        /// This should stop a lengthy test. Its virtually guarenteed to be able to return nothing.
        /// </summary>
        void Stop();

        /// <summary>
        /// Verify checks that the application is installed.
        /// </summary>
        void Verify();
    }

    /// <summary>
    /// Represents the method that will handle the StatusChanged event.
    /// <example>
    /// Use the StatusChangedEventHandler to subscribe to the event that is occurring.
    /// <code>
    /// instance.ReportChanged += new StatusChangedEventHandler(this.Event_Handler);
    /// </code>
    /// To create an instance of this delegate, you can use a lambda expression. The lambda expression has
    /// an implicit type of StatusChangedEventHandler.
    /// <code>
    /// instance.ReportChanged += (sender, e) =>
    /// {
    ///     UpdateUI(e);
    /// };
    /// </code>
    ///</example>
    /// </summary>
    public delegate void StatusChangedEventHandler(object sender, StatusEventArgs e);
}
