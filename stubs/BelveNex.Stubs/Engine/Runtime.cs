// Stand-in for the automation engine's runtime layer (the engine is a host program): it runs
// one step of a task by finding the activity, filling its binder and calling the runtime class
// that executes it, and keeps the task's variables, datasets and sessions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BelveNex.Plugins.Types;

namespace BelveNex.Plugins.Runtime
{
    /// <summary>Marks the runtime class that executes an activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityRuntimeAttribute : Attribute
    {
        public Type Executes { get; set; }
    }

    /// <summary>Raised when the user aborts the task.</summary>
    public class AmAbortException : BelveNexException
    {
        public AmAbortException() : base("The task was aborted.") { }
    }

    /// <summary>An error of one activity, with its code.</summary>
    public class ActivityException : BelveNexException
    {
        public ActivityException(Enum code, string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(format, args))
        {
            Code = code;
        }

        public ActivityException(Enum code, string message, Exception inner)
            : base(string.Format(message, inner.Message), inner)
        {
            Code = code;
        }

        public Enum Code { get; private set; }
    }

    /// <summary>Codes of the errors the engine itself raises.</summary>
    public enum EngineError
    {
        ValueRequired,
        InvalidVariable
    }

    public class RuntimeEventArgs : EventArgs
    {
        public object Binder { get; set; }
    }

    public class ExecuteArgs : RuntimeEventArgs
    {
        public AmlParam Parameters { get; set; }
        public string SessionName { get; set; }
    }

    /// <summary>The attributes of a step, by case-insensitive name.</summary>
    public class AmlParam
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public AmlParam(IEnumerable<KeyValuePair<string, string>> attributes)
        {
            foreach (KeyValuePair<string, string> a in attributes) values[a.Key] = a.Value;
        }

        public bool Has(string name)
        {
            return values.ContainsKey(name);
        }

        public string GetString(string name)
        {
            return GetString(name, null);
        }

        public string GetString(string name, string defaultValue)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : defaultValue;
        }

        public int GetInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public T GetEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(GetString(name), true, out value) ? value : defaultValue;
        }
    }

    /// <summary>Base of every binder: holds a step's settings and evaluates them.</summary>
    public abstract class ActivityBinder
    {
        internal ActivityRuntime Runtime { get; set; }

        /// <summary>Evaluates an expression in the running task.</summary>
        protected string Evaluate(string expression)
        {
            return Runtime == null ? expression : Runtime.Evaluate(expression);
        }

        /// <summary>Evaluates a required value; an empty result fails the step.</summary>
        public string RFilter(string value, string name)
        {
            string result = Evaluate(value);
            if (string.IsNullOrEmpty(result))
                throw new ActivityException(EngineError.ValueRequired, "{0} is required.", name);
            return result;
        }
    }

    /// <summary>Base of every activity.</summary>
    public abstract class Activity
    {
        public virtual Type BinderType { get { return null; } }
    }

    /// <summary>An activity whose settings a <typeparamref name="TBinder"/> holds.</summary>
    public abstract class Activity<TBinder> : Activity where TBinder : ActivityBinder, new()
    {
        public override Type BinderType { get { return typeof(TBinder); } }
    }

    /// <summary>The sessions of the running task, by name.</summary>
    public class SessionCollection
    {
        private readonly Dictionary<string, object> store;

        internal SessionCollection(Dictionary<string, object> store)
        {
            this.store = store;
        }

        /// <summary>The session, or null when there is none by that name.</summary>
        public object this[string name]
        {
            get
            {
                object value;
                return name != null && store.TryGetValue(name, out value) ? value : null;
            }
        }

        public void Add(string name, object session)
        {
            store[name] = session;
        }

        public void Remove(string name)
        {
            store.Remove(name);
        }
    }

    /// <summary>The step being run, as a runtime sees it.</summary>
    public class StepAction
    {
        internal StepAction(SessionCollection sessions)
        {
            Sessions = sessions;
        }

        public SessionCollection Sessions { get; private set; }
    }

    /// <summary>Base of the class that runs one activity.</summary>
    public abstract class ActivityRuntime : IContext
    {
        private AmRuntime host;

        internal void Run(AmRuntime runtimeHost, ExecuteArgs args)
        {
            host = runtimeHost;
            Action = new StepAction(new SessionCollection(host.Sessions));
            ExecuteStep(args);
            Progress = 100;
        }

        protected abstract void ExecuteStep(ExecuteArgs args);

        public StepAction Action { get; private set; }

        public int Progress { get; set; }

        public bool IsTaskAborting { get { return host != null && host.IsAborting; } }

        /// <summary>Lets the host handle its pending work while a step waits.</summary>
        public void PumpMessages()
        {
        }

        public void Log(string format, params object[] args)
        {
            host.WriteLog(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public string Encrypt(string plain)
        {
            return Crypto.Encrypt(plain);
        }

        public string Decrypt(string cipher)
        {
            return Crypto.Decrypt(cipher);
        }

        public void ValidateVariable(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || !Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
                throw new ActivityException(EngineError.InvalidVariable, "'{0}' is not a valid variable name.", name);
        }

        public void UpdateVariable(string name, object value)
        {
            ValidateVariable(name);
            host.Variables[name] = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The variable name that a parameter gives, checked; null when it is absent and not required.</summary>
        public string GetVariable(AmlParam param, string name, bool required)
        {
            string variable = param.GetString(name);
            if (string.IsNullOrEmpty(variable))
            {
                if (required)
                    throw new ActivityException(EngineError.ValueRequired, "{0} is required.", name);
                return null;
            }
            ValidateVariable(variable);
            return variable;
        }

        public void CreateDataset(string name, DataSet data)
        {
            ValidateVariable(name);
            host.Datasets[name] = data;
        }

        /// <summary>Replaces each %name% with the variable's value.</summary>
        public string Evaluate(string expression)
        {
            return host.Evaluate(expression);
        }

        public string ExpandBelveNexString(string text)
        {
            return Evaluate(text);
        }

        public object GetSession(string name)
        {
            object session = Action.Sessions[name];
            if (session == null)
                throw new ActivityException(EngineError.ValueRequired, "Session '{0}' does not exist.", name);
            return session;
        }

        public void AddSession(string name, object session, bool replace)
        {
            if (!replace && Action.Sessions[name] != null)
                throw new ActivityException(EngineError.ValueRequired, "Session '{0}' already exists.", name);
            Action.Sessions.Add(name, session);
        }

        public void RemoveSession(string name)
        {
            Action.Sessions.Remove(name);
        }

        /// <summary>Runs code whose activity errors the engine reports without an internal-failure trace.</summary>
        protected void Muffle(System.Action action)
        {
            action();
        }
    }

    /// <summary>
    /// A plugin's runtime: holds a task's variables, datasets and sessions, and runs its steps.
    /// </summary>
    public abstract class AmRuntime
    {
        private Type[] types;

        public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, DataSet> Datasets { get; } = new Dictionary<string, DataSet>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, object> Sessions { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Set by the host when the user aborts the task.</summary>
        public bool IsAborting { get; set; }

        /// <summary>Receives every log line.</summary>
        public event Action<string> LogWritten;

        internal void WriteLog(string line)
        {
            if (LogWritten != null) LogWritten(line);
        }

        public string Evaluate(string expression)
        {
            if (string.IsNullOrEmpty(expression)) return expression;
            return Regex.Replace(expression, "%([A-Za-z_][A-Za-z0-9_.]*)%", m =>
            {
                string value;
                return Variables.TryGetValue(m.Groups[1].Value, out value) ? value : m.Value;
            });
        }

        /// <summary>The plugin's types that could be loaded.</summary>
        private Type[] Types
        {
            get
            {
                if (types == null)
                {
                    try
                    {
                        types = GetType().Assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                }
                return types;
            }
        }

        /// <summary>Runs one step, an element such as &lt;Http.Get URL="..." /&gt;.</summary>
        public void Execute(XElement step)
        {
            string[] name = step.Name.LocalName.Split('.');
            string activityName = string.Format("Activities.{0}.{1}Activity", name[0], name.Length > 1 ? name[1] : name[0]);
            Type activityType = Types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.FullName.EndsWith("." + activityName, StringComparison.OrdinalIgnoreCase));
            if (activityType == null)
                throw new BelveNexException(string.Format("Unknown activity '{0}'.", step.Name.LocalName));
            Type runtimeType = Types.FirstOrDefault(t => t.GetCustomAttributes(typeof(ActivityRuntimeAttribute), false)
                .Cast<ActivityRuntimeAttribute>().Any(a => a.Executes == activityType));
            if (runtimeType == null)
                throw new BelveNexException(string.Format("No runtime executes '{0}'.", step.Name.LocalName));

            ActivityRuntime runtime = (ActivityRuntime)Activator.CreateInstance(runtimeType);
            Activity activity = (Activity)Activator.CreateInstance(activityType);
            ExecuteArgs args = new ExecuteArgs();
            args.Parameters = new AmlParam(step.Attributes().Select(a => new KeyValuePair<string, string>(a.Name.LocalName, a.Value)));
            args.SessionName = args.Parameters.GetString("SESSIONNAME");
            if (activity.BinderType != null)
            {
                ActivityBinder binder = (ActivityBinder)Activator.CreateInstance(activity.BinderType);
                binder.Runtime = runtime;
                BinderFiller.Fill(binder, step);
                args.Binder = binder;
            }
            runtime.Run(this, args);
        }
    }
}
