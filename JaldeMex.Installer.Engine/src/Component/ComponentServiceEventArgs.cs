using System;
using JaldeMex.Installer.Engine.DTOs;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Downgrade component event args
    /// </summary>
    public class DowngradeComponentEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DowngradeComponentEventArgs"/> class.
        /// </summary>
        /// <param name="component">Component</param>
        public DowngradeComponentEventArgs(ComponentDTO component)
        {
            // The component is stored as given, with no null check. Handlers get the same
            // reference and may see later changes made to it.
            Component = component;
        }

        /// <summary>
        /// Gets the component downgrade required details. 
        /// </summary>
        public ComponentDTO Component { get; }
    }

    /// <summary>
    /// Event args for offline medium
    /// </summary>
    public class OfflineMediumEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineMediumEventArgs"/> class.
        /// </summary>
        /// <param name="componentLabel">The component label.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        public OfflineMediumEventArgs(string componentLabel, int index, int count)
        {
            // The values are stored without validation. A null label is allowed, and nothing
            // enforces that the index is below the count.
            ComponentLabel = componentLabel;
            CurrentIndex = index;
            ActionsCount = count;
        }

        /// <summary>
        /// Gets the component label.
        /// </summary>
        public string ComponentLabel { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int CurrentIndex { get; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int ActionsCount { get; }
    }

    /// <summary>
    /// Event args for component required
    /// </summary>
    public class ComponentRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentRequiredEventArgs"/> class.
        /// </summary>
        /// <param name="output">The output.</param>
        public ComponentRequiredEventArgs(object output)
        {
            // The payload is an untyped object, so handlers must check and cast it themselves. The
            // value may be null.
            Output = output;
        }

        /// <summary>
        /// Gets the output.
        /// </summary>
        public object Output { get; }
    }
}
