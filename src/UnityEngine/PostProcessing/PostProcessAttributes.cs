namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Assign a method to use instead of creating a property drawer.
    /// </summary>
    /// <example>
    /// [GetSet("colorTemp", dirty = true)]
    /// </example>
    public sealed class GetSetAttribute : PropertyAttribute
    {
        /// <summary>
        /// Holds the member name given in the attribute and is fixed at construction.
        /// </summary>
        public readonly string name;
        /// <summary>
        /// Defaults to false and is set by named argument, as in the example.
        /// </summary>
        public bool dirty = false;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }
    
    /// <summary>
    /// Sets a minimum value for a float within the inspector
    /// </summary>
    /// <example>
    /// [Min(4.5f)]
    /// </example>
    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// Attribute arguments are compile-time constants, so this value is fixed per field.
        /// </summary>
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
    
    /// <summary>
    /// Assign drawers to certain parameters
    /// </summary>
    public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// A method name stored as a string for the TrackballDrawer to look up.
        /// </summary>
        public readonly string method;

        /// <summary>
        /// Custom Trackball property.
        /// </summary>
        /// <param name="method">Method to use within the TrackballDrawer</param>
        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// Trackball attribute helper class to limit
    /// the position of stored trackball parameters.
    /// </summary>
    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
        /// <summary>
        /// This carries no data, so only its presence on a field matters.
        /// </summary>
        public TrackballGroupAttribute()
        {
            
        }
    }
}
