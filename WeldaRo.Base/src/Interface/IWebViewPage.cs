/*
 * A page that can be told to load a given URL.
 */
namespace WeldaRo.Base.Interface
{
    public interface IWebViewPage
    {
        void NavigateUrl(string url);
    }
}
