/*
 * Gathers the cookies CefSharp hands to Visit one at a time into a dictionary keyed by name,
 * turning each into a System.Net cookie. IsReady starts true, is false partway through an
 * enumeration and true again on its last cookie, so callers can poll it before reading. The
 * cookies can then be read by name, as the live dictionary, as a CookieCollection or as one
 * header-style string.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CefSharp;
using Cookie = System.Net.Cookie;

namespace LandaTix.Code
{
    public class CookieVisitor : ICookieVisitor, IDisposable
    {
        Dictionary<string, Cookie> _cookies;
        
        public void Dispose()
        {
            
        }

        public CookieVisitor()
        {
            IsReady = true;
            _cookies = new Dictionary<string, Cookie>();
        }
        public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            lock (this)
            {
                // Keys are names only, so a later cookie with the same name but another domain or
                // path replaces the earlier one.
                if (_cookies.ContainsKey(cookie.Name))
                {
                    _cookies[cookie.Name] = new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain);
                    _cookies[cookie.Name].Name = cookie.Name;
                    _cookies[cookie.Name].Value = cookie.Value;
                    _cookies[cookie.Name].Domain = cookie.Domain;
                    _cookies[cookie.Name].Path = cookie.Path;
                }
                else
                {
                    _cookies.Add(cookie.Name, new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
                }
                // count is zero-based, so with total 3 the visits at count 0 and 1 set false and
                // count 2 sets true.
                IsReady = count == total - 1;
            }
            // Returning true asks CefSharp to keep enumerating, and deleteCookie is left as
            // passed.
            return true;
        }
        public Dictionary<string, Cookie> AllCookies
        {
            get
            {
                return _cookies;
            }
        }

        public bool IsReady
        {
            get;
            set;
        }

        public Cookie this[string name]
        {
            get
            {
                return _cookies.ContainsKey(name) ? _cookies[name] : null;
            }
        }

        public CookieCollection GetCookieCollection()
        {
            CookieCollection _collections;
            _collections = new CookieCollection();
            foreach (var _c in _cookies)
            {
                _collections.Add(_c.Value);
            }
            return _collections;
        }

        public string GetCookieStr()
        {
            string _cookie;
            if (_cookies.Count == 0)
            {
                return string.Empty;
            }
            _cookie = "";
            foreach (KeyValuePair<string, Cookie> _c in _cookies)
            {
                // Cookies a=1 and b=2 give "a=1;b=2;", with a trailing semicolon and no spaces.
                _cookie += string.Format("{0}={1};", _c.Value.Name, _c.Value.Value);
            }
            return _cookie;
        }
    }
}
