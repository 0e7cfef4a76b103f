// Plain stand-in for Unity's WWW/WWWForm (real HTTP, sent only to the host POTTERY_SERVER_HOST names) and for the
// Android Java bridge, whose "currentActivity" plays the native ad SDK: it logs each message and answers through
// the registered listener on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, int i) => fields.Add(new KeyValuePair<string, string>(fieldName, i.ToString(CultureInfo.InvariantCulture)));
    }

    // POST of the form url-encoded to http://<POTTERY_SERVER_HOST><path?query of url>. Unset: fails at once.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool _done;

        public string error { get; private set; }
        public string text { get; private set; } = "";
        public override bool keepWaiting => !_done;

        public WWW(string url, WWWForm form)
        {
            var host = Environment.GetEnvironmentVariable("POTTERY_SERVER_HOST");
            if (string.IsNullOrEmpty(host)) { error = "no server configured (POTTERY_SERVER_HOST unset)"; _done = true; return; }
            var target = "http://" + host + new Uri(url).PathAndQuery;
            var fields = form.fields.ToList();
            Task.Run(async () =>
            {
                try
                {
                    using var response = await Client.PostAsync(target, new FormUrlEncodedContent(fields));
                    text = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                _done = true;
            });
        }
    }

    public class AndroidJavaObject
    {
        readonly string _className;
        public AndroidJavaObject(string className) { _className = className; }

        public void Call(string methodName, params object[] args) => Received(methodName, args);
        // The game reads only UnityPlayer.currentActivity: the native ad activity.
        public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)(object)NativeAdActivity.Instance;

        internal virtual void Received(string methodName, object[] args) => Debug.Log("Native: " + _className + "." + methodName + "()");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The Java side calls the proxy's method by name (e.g. sendToUnity(string)).
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            var m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) { Debug.LogWarning("Native: proxy " + GetType().Name + " has no method " + methodName); return null; }
            try { return m.Invoke(this, args) as AndroidJavaObject; }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    // The ad SDK: messages are flat JSON string maps keyed by "cmd". Reward video (6) -> {"cmd":"8","flag":"1"},
    // interstitial (7) -> {"cmd":"9","flag":"1"}, banner show/hide (10, 11) -> {"cmd":"1"}; answers are sent at the
    // start of the next frame (Engine.BeforeUpdate). Other commands are only logged.
    internal sealed class NativeAdActivity : AndroidJavaObject
    {
        internal static readonly NativeAdActivity Instance = new NativeAdActivity();
        readonly Queue<string> _answers = new Queue<string>();
        AndroidJavaProxy _listener;

        NativeAdActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

        internal override void Received(string methodName, object[] args)
        {
            if (methodName == "setListener")
            {
                _listener = (AndroidJavaProxy)args[0];
                _answers.Clear();
                Debug.Log("Native: listener set");
                return;
            }
            var message = (string)args[0];
            Debug.Log("Native: " + message);
            string cmd;
            using (var doc = JsonDocument.Parse(message))
                cmd = doc.RootElement.TryGetProperty("cmd", out var c) ? c.ToString() : null;
            string answer = cmd switch
            {
                "6" => "{\"cmd\":\"8\",\"flag\":\"1\"}",
                "7" => "{\"cmd\":\"9\",\"flag\":\"1\"}",
                "10" or "11" => "{\"cmd\":\"1\"}",
                _ => null,
            };
            if (answer == null) return;
            _answers.Enqueue(answer);
            Engine.BeforeUpdate -= Deliver;
            Engine.BeforeUpdate += Deliver;
        }

        void Deliver()
        {
            Engine.BeforeUpdate -= Deliver;
            var answers = _answers.ToArray();
            _answers.Clear();
            foreach (var a in answers)
            {
                try { _listener?.Invoke("sendToUnity", new object[] { a }); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
