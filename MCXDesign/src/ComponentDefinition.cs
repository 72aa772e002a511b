using System;

namespace MCXDesign {
    /// <summary>
    /// The basic definition of a Component class. Useful for dynamically generating forms.
    /// </summary>
    public class ComponentDefinition {
        /// <summary>
        /// Public fields with no constructor, so every value starts null or zero until assigned.
        /// </summary>
        public string Name;
        public string Version;
        public int BuildVer;
        public string Description;
        public string Help;
    }   // class
}
