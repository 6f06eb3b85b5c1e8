/*
 * Empty request type; it carries no fields, not even an API key.
 */
using System.ComponentModel;

namespace Assets.Scripts.API
{
    [Description("Request the swagger description of this service")]
    public class SwaggerRequest
    {
    }
}
