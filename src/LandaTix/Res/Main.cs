/*
 * Gives the rest of the assembly typed, read-only access to strings in the embedded resource set
 * whose base name is LandaTix.Res.Main. Every string property forwards to one lazily created
 * ResourceManager and passes it the shared Culture value, so all lookups use the same manager and
 * the same culture setting. Setting Culture before reading a property changes which localized
 * resource set answers that read and every later one. Leaving Culture null defers to the calling
 * thread's UI culture. The class keeps no per-instance state, so callers use only its static
 * members.
 */
namespace LandaTix.Res
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Main
    {
        /// <summary>
        /// Holds the ResourceManager after the ResourceManager getter first runs and is null until
        /// then. It is typed as object, so the getter casts it back on every read.
        /// </summary>
        private static object resourceMan;

        /// <summary>
        /// Culture override shared by every property below. Null is the default, and it makes each
        /// GetString call fall back to the current thread's UI culture.
        /// </summary>
        private static object resourceCulture;

        /// <summary>
        /// Creating an instance gains nothing, because every field and property in the class is
        /// static.
        /// </summary>
        internal Main()
        {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The first read creates the manager. Later reads skip this block and reuse the
                // stored manager, so the resource set is located once rather than on every lookup.
                if (resourceMan == null)
                {
                    // The base name must match the manifest resource name built from the .resx
                    // file. The assembly argument tells the manager where to find the neutral
                    // resources and, through the standard fallback rules, the satellite assemblies
                    // for other cultures. A mismatch does not fail here; it shows up as a
                    // MissingManifestResourceException on the first GetString call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LandaTix.Res.Main", typeof(Main).Assembly);
                    // The value goes through a local, so the field only ever receives a fully
                    // constructed manager.
                    resourceMan = temp;
                }
                // The field is assigned only a ResourceManager in this class, so this cast back
                // from object cannot fail.
                return ((global::System.Resources.ResourceManager)(resourceMan));
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   覆盖当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                // Returns null until a caller assigns a culture. That null goes straight to
                // GetString, where it means the thread's CurrentUICulture.
                return ((global::System.Globalization.CultureInfo)(resourceCulture));
            }
            set
            {
                // Because the backing field is static, the new value applies to every later
                // property read on any thread. It does not change the thread's own culture, so
                // number and date formatting elsewhere are untouched by this setter.
                resourceCulture = value;
            }
        }
        internal static string String1
        {
            get
            {
                // Each property reads the manager and Culture at call time, so a Culture change is
                // seen by the next read. GetString walks from the requested culture toward the
                // neutral resources and returns the first match. For example, with Culture set to
                // fr-FR it tries an fr-FR satellite, then fr, then the neutral set embedded in
                // this assembly.
                return ResourceManager.GetString("String1", Culture);
            }
        }
        /// <summary>
        /// The key passed to GetString is exactly the property name, case included. The order in
        /// which the properties appear here has no effect on lookup.
        /// </summary>
        internal static string String10
        {
            get
            {
                // If the key is absent at every culture level, GetString returns null rather than
                // an empty string. Callers that concatenate, measure or display the value should
                // be ready for null.
                return ResourceManager.GetString("String10", Culture);
            }
        }
        internal static string String11
        {
            get
            {
                return ResourceManager.GetString("String11", Culture);
            }
        }
        internal static string String12
        {
            get
            {
                return ResourceManager.GetString("String12", Culture);
            }
        }
        internal static string String13
        {
            get
            {
                return ResourceManager.GetString("String13", Culture);
            }
        }
        internal static string String14
        {
            get
            {
                return ResourceManager.GetString("String14", Culture);
            }
        }
        internal static string String15
        {
            get
            {
                return ResourceManager.GetString("String15", Culture);
            }
        }
        internal static string String16
        {
            get
            {
                return ResourceManager.GetString("String16", Culture);
            }
        }
        internal static string String17
        {
            get
            {
                return ResourceManager.GetString("String17", Culture);
            }
        }
        internal static string String18
        {
            get
            {
                return ResourceManager.GetString("String18", Culture);
            }
        }
        internal static string String19
        {
            get
            {
                return ResourceManager.GetString("String19", Culture);
            }
        }
        /// <summary>
        /// Same lookup with key String2. After the first load for a culture, the shared manager
        /// answers from its cached resource set instead of reading the assembly again.
        /// </summary>
        internal static string String2
        {
            get
            {
                return ResourceManager.GetString("String2", Culture);
            }
        }
        internal static string String20
        {
            get
            {
                return ResourceManager.GetString("String20", Culture);
            }
        }
        internal static string String21
        {
            get
            {
                return ResourceManager.GetString("String21", Culture);
            }
        }
        internal static string String22
        {
            get
            {
                return ResourceManager.GetString("String22", Culture);
            }
        }
        internal static string String23
        {
            get
            {
                return ResourceManager.GetString("String23", Culture);
            }
        }
        internal static string String24
        {
            get
            {
                return ResourceManager.GetString("String24", Culture);
            }
        }
        internal static string String25
        {
            get
            {
                return ResourceManager.GetString("String25", Culture);
            }
        }
        internal static string String26
        {
            get
            {
                return ResourceManager.GetString("String26", Culture);
            }
        }
        internal static string String27
        {
            get
            {
                return ResourceManager.GetString("String27", Culture);
            }
        }
        internal static string String28
        {
            get
            {
                return ResourceManager.GetString("String28", Culture);
            }
        }
        internal static string String29
        {
            get
            {
                return ResourceManager.GetString("String29", Culture);
            }
        }
        /// <summary>
        /// Only the quoted key differs between these properties. A misspelled key still compiles
        /// and simply yields null at run time.
        /// </summary>
        internal static string String3
        {
            get
            {
                return ResourceManager.GetString("String3", Culture);
            }
        }
        internal static string String30
        {
            get
            {
                return ResourceManager.GetString("String30", Culture);
            }
        }
        internal static string String31
        {
            get
            {
                return ResourceManager.GetString("String31", Culture);
            }
        }
        internal static string String32
        {
            get
            {
                return ResourceManager.GetString("String32", Culture);
            }
        }
        internal static string String33
        {
            get
            {
                return ResourceManager.GetString("String33", Culture);
            }
        }
        internal static string String34
        {
            get
            {
                return ResourceManager.GetString("String34", Culture);
            }
        }
        internal static string String35
        {
            get
            {
                return ResourceManager.GetString("String35", Culture);
            }
        }
        internal static string String36
        {
            get
            {
                return ResourceManager.GetString("String36", Culture);
            }
        }
        internal static string String37
        {
            get
            {
                return ResourceManager.GetString("String37", Culture);
            }
        }
        internal static string String38
        {
            get
            {
                return ResourceManager.GetString("String38", Culture);
            }
        }
        internal static string String39
        {
            get
            {
                return ResourceManager.GetString("String39", Culture);
            }
        }
        internal static string String4
        {
            get
            {
                return ResourceManager.GetString("String4", Culture);
            }
        }
        internal static string String40
        {
            get
            {
                return ResourceManager.GetString("String40", Culture);
            }
        }
        internal static string String41
        {
            get
            {
                return ResourceManager.GetString("String41", Culture);
            }
        }
        internal static string String42
        {
            get
            {
                return ResourceManager.GetString("String42", Culture);
            }
        }
        internal static string String43
        {
            get
            {
                return ResourceManager.GetString("String43", Culture);
            }
        }
        internal static string String44
        {
            get
            {
                return ResourceManager.GetString("String44", Culture);
            }
        }
        internal static string String45
        {
            get
            {
                return ResourceManager.GetString("String45", Culture);
            }
        }
        internal static string String46
        {
            get
            {
                return ResourceManager.GetString("String46", Culture);
            }
        }
        internal static string String47
        {
            get
            {
                return ResourceManager.GetString("String47", Culture);
            }
        }
        internal static string String48
        {
            get
            {
                return ResourceManager.GetString("String48", Culture);
            }
        }
        internal static string String49
        {
            get
            {
                return ResourceManager.GetString("String49", Culture);
            }
        }
        /// <summary>
        /// Like every property here, this one has only a getter, so the value is read-only at run
        /// time. Changing the text means editing the resource set, not this class.
        /// </summary>
        internal static string String5
        {
            get
            {
                return ResourceManager.GetString("String5", Culture);
            }
        }
        internal static string String50
        {
            get
            {
                return ResourceManager.GetString("String50", Culture);
            }
        }
        internal static string String51
        {
            get
            {
                return ResourceManager.GetString("String51", Culture);
            }
        }
        internal static string String52
        {
            get
            {
                return ResourceManager.GetString("String52", Culture);
            }
        }
        internal static string String53
        {
            get
            {
                return ResourceManager.GetString("String53", Culture);
            }
        }
        internal static string String54
        {
            get
            {
                return ResourceManager.GetString("String54", Culture);
            }
        }
        internal static string String55
        {
            get
            {
                return ResourceManager.GetString("String55", Culture);
            }
        }
        internal static string String56
        {
            get
            {
                return ResourceManager.GetString("String56", Culture);
            }
        }
        internal static string String57
        {
            get
            {
                return ResourceManager.GetString("String57", Culture);
            }
        }
        internal static string String58
        {
            get
            {
                return ResourceManager.GetString("String58", Culture);
            }
        }
        internal static string String59
        {
            get
            {
                return ResourceManager.GetString("String59", Culture);
            }
        }
        internal static string String6
        {
            get
            {
                return ResourceManager.GetString("String6", Culture);
            }
        }
        internal static string String60
        {
            get
            {
                return ResourceManager.GetString("String60", Culture);
            }
        }
        internal static string String61
        {
            get
            {
                return ResourceManager.GetString("String61", Culture);
            }
        }
        internal static string String62
        {
            get
            {
                return ResourceManager.GetString("String62", Culture);
            }
        }
        internal static string String63
        {
            get
            {
                return ResourceManager.GetString("String63", Culture);
            }
        }
        internal static string String64
        {
            get
            {
                return ResourceManager.GetString("String64", Culture);
            }
        }
        internal static string String65
        {
            get
            {
                return ResourceManager.GetString("String65", Culture);
            }
        }
        internal static string String66
        {
            get
            {
                return ResourceManager.GetString("String66", Culture);
            }
        }
        internal static string String67
        {
            get
            {
                return ResourceManager.GetString("String67", Culture);
            }
        }
        internal static string String68
        {
            get
            {
                return ResourceManager.GetString("String68", Culture);
            }
        }
        internal static string String69
        {
            get
            {
                return ResourceManager.GetString("String69", Culture);
            }
        }
        /// <summary>
        /// Same pattern with key String71. No string is cached in this class itself; every read
        /// goes back to the manager.
        /// </summary>
        internal static string String71
        {
            get
            {
                return ResourceManager.GetString("String71", Culture);
            }
        }
        internal static string String72
        {
            get
            {
                return ResourceManager.GetString("String72", Culture);
            }
        }
        internal static string String73
        {
            get
            {
                return ResourceManager.GetString("String73", Culture);
            }
        }
        internal static string String74
        {
            get
            {
                return ResourceManager.GetString("String74", Culture);
            }
        }
        internal static string String7
        {
            get
            {
                return ResourceManager.GetString("String7", Culture);
            }
        }
        internal static string String8
        {
            get
            {
                return ResourceManager.GetString("String8", Culture);
            }
        }
        internal static string String9
        {
            get
            {
                return ResourceManager.GetString("String9", Culture);
            }
        }
        /// <summary>
        /// From here on the keys are not numbered, but the lookup is the same and the key text
        /// still equals the property name exactly.
        /// </summary>
        internal static string Hide
        {
            get
            {
                return ResourceManager.GetString("Hide", Culture);
            }
        }
        /// <summary>
        /// The key ShowMain is looked up on its own. ShowMainf further down is a different key and
        /// resolves independently, so the two may hold different text.
        /// </summary>
        internal static string ShowMain
        {
            get
            {
                return ResourceManager.GetString("ShowMain", Culture);
            }
        }
        /// <summary>
        /// The key keeps its casing as written, including the lowercase start and the trailing f.
        /// ResourceManager lookups are case-sensitive unless IgnoreCase is set on the manager, and
        /// this class never sets it.
        /// </summary>
        internal static string csSetLoginStatusf
        {
            get
            {
                return ResourceManager.GetString("csSetLoginStatusf", Culture);
            }
        }
        internal static string ShowMainf
        {
            get
            {
                return ResourceManager.GetString("ShowMainf", Culture);
            }
        }
        /// <summary>
        /// A Culture value set earlier applies here as well as to every other property, because all
        /// of them read the same static field.
        /// </summary>
        internal static string SystemStopf
        {
            get
            {
                return ResourceManager.GetString("SystemStopf", Culture);
            }
        }
        internal static string Exitf
        {
            get
            {
                return ResourceManager.GetString("Exitf", Culture);
            }
        }
        internal static string tsmiLogoutf
        {
            get
            {
                return ResourceManager.GetString("tsmiLogoutf", Culture);
            }
        }
        /// <summary>
        /// Last lookup in the class. Each read performs a fresh GetString, so if Culture changes
        /// between two reads, the two reads can return different text.
        /// </summary>
        internal static string UploadFileFailed
        {
            get
            {
                return ResourceManager.GetString("UploadFileFailed", Culture);
            }
        }
    }

}
