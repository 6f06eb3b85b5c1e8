/*
 * Request body holding only the API key; its Description says it opens an install popup.
 */
using System;
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Open a popup that allow the user to install Renvetec Service, if not already installed")]
    public class InstallRenvetecServiceRequest
    {
        public Guid ApiKey { get; set; }
    }
}
