/*
 * Handler types for licence events, such as the registration window's licence requests.
 */
namespace Brasatro.Talsavio.Licensing.Licensevalidation.Events
{
    public delegate void LicenseEventHandler(object sender, LicenseEventsArgs e);

    public delegate void AboutWindowHandler(object sender, AboutWindowEventArgs e);
}
