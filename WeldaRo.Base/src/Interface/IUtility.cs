/*
 * Opens Waze and WhatsApp URLs that HybridWebView builds from page arguments.
 */
namespace WeldaRo.Base.Interface;

public interface IUtility
{
    void OpenWaze(string url);

    void OpenWhatsapp(string url);
}
