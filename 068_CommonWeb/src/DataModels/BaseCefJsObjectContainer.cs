namespace Common.Web.DataModels
{
    /// <summary>
    /// Holds the object that a web page's script calls back (the page's web client).
    /// </summary>
    public class BaseCefJsObjectContainer
    {
        private readonly object _cefJsObject;

        public BaseCefJsObjectContainer(object cefJsObject = null)
        {
            _cefJsObject = cefJsObject;
        }

        public virtual object GetCefJsObject()
        {
            return _cefJsObject;
        }
    }
}
