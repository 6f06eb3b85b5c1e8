/*
 * Menu id and its buttons; Buttons is null when the source array is null.
 */
using System;

namespace Assets.Scripts.API
{
    public class Menu
    {
        public Guid Id { get; set; }
        public Button[] Buttons { get; set; }
    }
}
