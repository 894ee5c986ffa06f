using System.Windows.Forms;
using LandaTix.Forms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects;
using CefSharp.WinForms;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain : JSBase
    {
    }
}
