// Stand-in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass). There is no device here: each
// call is printed as "[Android] Class.method(args)", kept in AndroidJavaObject.Calls, and returns the default;
// a call that returns an AndroidJavaObject gets a placeholder object, so call chains keep running.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Every bridge call printed so far (cleared by EngineHost.Reset).</summary>
		public static readonly List<string> Calls = new List<string>();

		public string ClassName { get; private set; }

		public AndroidJavaObject(string className, params object[] args)
		{
			ClassName = className;
			if (!(this is AndroidJavaClass)) Record("new " + className, args);
		}

		public void Call(string methodName, params object[] args) { Record(ClassName + "." + methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(methodName, Record(ClassName + "." + methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Record(ClassName + "." + methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(methodName, Record(ClassName + "." + methodName, args)); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(fieldName, Record(ClassName + "." + fieldName, null)); }
		public FieldType Get<FieldType>(string fieldName) { return Result<FieldType>(fieldName, Record(ClassName + "." + fieldName, null)); }
		public void Dispose() { }
		public override string ToString() { return ClassName; }

		static T Result<T>(string member, string line)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(true, "ReturnOf:" + member);
			return default(T);
		}
		AndroidJavaObject(bool placeholder, string className) { ClassName = className; }

		static string Record(string what, object[] args)
		{
			string line = "[Android] " + what + (args == null ? "" : "(" + string.Join(", ", args.Select(Show)) + ")");
			lock (Calls) Calls.Add(line);
			EngineHost.Output.WriteLine(line);
			return line;
		}
		static string Show(object a) { return a == null ? "null" : a is string s ? "\"" + s + "\"" : a.ToString(); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
