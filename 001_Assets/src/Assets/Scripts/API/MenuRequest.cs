/*
 * Request for a menu's content by Id, with a MenuType that ApiHelper maps by name to the Renvetec
 * enum.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Request the content of a menu for the current Renvetec Collection")]
    public class MenuRequest
    {
        public Guid ApiKey { get; set; }

        public Guid Id { get; set; }

        public MenuType Type { get; set; }
    }
}
