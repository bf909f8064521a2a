// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity 5 engine) as the Android
// device: they answer the Java calls the game makes. The activity's files folder is
// Application.persistentDataPath; moveTaskToBack prints "moveTaskToBack"; the camera permission
// checker grants, asks for no explanation and answers a request with the granted message to the
// named object's callback on the next frame; the share sender prints what it would share on one
// line starting "share ". Any other call throws NotSupportedException naming it.
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>A Java object of the device.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        private const string Activity = "com.unity3d.player.UnityPlayerActivity";
        private const string JavaFile = "java.io.File";
        private const string PermissionChecker = "com.syviria.hea.AndroidPermissionChecker";
        private const string ShareSender = "com.aktsk.hea.SocialShareSender";

        /// <summary>Java class name of the object (or of the class, for an AndroidJavaClass).</summary>
        internal readonly string className;

        /// <summary>The folder a java.io.File object names.</summary>
        private readonly string path;

        internal AndroidJavaObject(string className, string path = null)
        {
            this.className = className;
            this.path = path;
        }

        /// <summary>Calls a method of the object and returns its result.</summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object result;
            if (className == Activity && methodName == "getFilesDir" && args.Length == 0)
                result = new AndroidJavaObject(JavaFile, Application.persistentDataPath);
            else if (className == Activity && methodName == "moveTaskToBack" && args.Length == 1 && args[0] is bool)
            {
                Console.Out.WriteLine("moveTaskToBack");
                result = true;
            }
            else if (className == JavaFile && methodName == "getCanonicalPath" && args.Length == 0)
                result = path;
            else
                throw Unsupported("Call", methodName, args);
            return (ReturnType)result;
        }

        /// <summary>Calls a static method of the class and returns its result.</summary>
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result;
            if (className == PermissionChecker && methodName == "check" && args.Length == 0)
                result = true;
            else if (className == PermissionChecker && methodName == "shouldExplanationShow" && args.Length == 0)
                result = false;
            else
                throw Unsupported("CallStatic", methodName, args);
            return (ReturnType)result;
        }

        /// <summary>Calls a static method of the class that returns nothing.</summary>
        public void CallStatic(string methodName, params object[] args)
        {
            if (className == PermissionChecker && methodName == "request" && args.Length == 4 && Array.TrueForAll(args, a => a is string))
            {
                // The device shows its prompt and the player allows the camera: the granted message
                // reaches the named object's callback on the next frame.
                string objectName = (string)args[0], callbackName = (string)args[1], granted = (string)args[2];
                Engine.NextFrame(() => Engine.SendToObject(objectName, callbackName, granted));
            }
            else if (className == PermissionChecker && methodName == "redirect" && args.Length == 0)
                Console.Out.WriteLine("redirect");
            else if (className == ShareSender && methodName == "ShareWithoutFile" && args.Length == 3)
                Console.Out.WriteLine("share subject=" + Quote(args[0]) + " text=" + Quote(args[1]) + " url=" + Quote(args[2]));
            else if (className == ShareSender && methodName == "Share" && args.Length == 4)
                Console.Out.WriteLine("share subject=" + Quote(args[0]) + " text=" + Quote(args[1]) + " file=" + Quote(args[2]) + " url=" + Quote(args[3]));
            else
                throw Unsupported("CallStatic", methodName, args);
        }

        /// <summary>Reads a static field of the class.</summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == UnityPlayer && fieldName == "currentActivity")
                return (FieldType)(object)new AndroidJavaObject(Activity);
            throw new NotSupportedException("AndroidJavaObject " + className + ": GetStatic " + fieldName + " is not supported by the stand-in");
        }

        /// <summary>Lets go of the Java reference (nothing to free here).</summary>
        public void Dispose() { }

        private NotSupportedException Unsupported(string kind, string methodName, object[] args)
        {
            return new NotSupportedException("AndroidJavaObject " + className + ": " + kind + " " + methodName + "(" + args.Length + " arguments) is not supported by the stand-in");
        }

        /// <summary>The value in double quotes with quotes, backslashes and line breaks escaped, so it stays on one line.</summary>
        private static string Quote(object value)
        {
            if (value == null) return "null";
            var text = new StringBuilder("\"");
            foreach (var ch in value.ToString())
            {
                switch (ch)
                {
                    case '"': text.Append("\\\""); break;
                    case '\\': text.Append("\\\\"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    default: text.Append(ch); break;
                }
            }
            return text.Append('"').ToString();
        }
    }

    /// <summary>A Java class of the device, for its static fields and methods.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>Names the class.</summary>
        public AndroidJavaClass(string className) : base(className) { }
    }
}
