using System;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// One showcase module in the list of modules.
    /// </summary>
    public class ModulesElement
    {
        public Guid Id { get; set; }

        public string Title { get; set; }
    }
}
