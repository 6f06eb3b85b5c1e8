using System;

namespace Renvetec.Api.Common
{
    public class Menu
    {
        public Guid Id { get; set; }

        public MenuCode Code { get; set; }

        public Button[] Buttons { get; set; }

        /// <summary>
        /// Picture hash of the menu's own background, if it has one.
        /// </summary>
        public string Background { get; set; }
    }
}
