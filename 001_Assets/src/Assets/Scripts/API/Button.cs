/*
 * Menu entry mapped from a Renvetec button; Image holds the button's Icon.
 */
using System;

namespace Assets.Scripts.API
{
    public class Button
    {
        public Guid Id { get; set; }

        public string Image { get; set; }

        public ButtonType Type { get; set; }
        public string Text { get; set; }
    }
}
