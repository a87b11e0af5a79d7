// Stand-in for Firebase.Analytics: records every event it is given in FirebaseAnalytics.LoggedEvents and prints
// it to standard output; sends nothing anywhere.
using System.Collections.Generic;
using System.Linq;
namespace Firebase.Analytics;

public class Parameter
{
    public string Name { get; }
    public object Value { get; }
    public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
    public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
    public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    public override string ToString() { return Name + "=" + Value; }
}

public static class FirebaseAnalytics
{
    /// <summary>Every event logged so far: its name and parameters.</summary>
    public static List<KeyValuePair<string, Parameter[]>> LoggedEvents { get; } = new List<KeyValuePair<string, Parameter[]>>();
    public static Dictionary<string, string> UserProperties { get; } = new Dictionary<string, string>();
    static bool collectionEnabled = true;

    public static void SetAnalyticsCollectionEnabled(bool enabled) { collectionEnabled = enabled; }
    public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }
    public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, int parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    public static void LogEvent(string name, string parameterName, double parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    /// <summary>
    /// Events are recorded as given; the real Firebase SDK checks event and parameter names against
    /// its naming limits, which this stub does not.
    /// </summary>
    public static void LogEvent(string name, params Parameter[] parameters)
    {
        if (!collectionEnabled) return;
        LoggedEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters ?? new Parameter[0]));
        System.Console.Out.WriteLine("[Analytics] " + name + (parameters != null && parameters.Length > 0 ? " " + string.Join(", ", parameters.Select(p => p.ToString())) : ""));
    }
    public static void SetCurrentScreen(string screenName, string screenClass)
    {
        LogEvent("screen_view", new Parameter("firebase_screen", screenName ?? ""), new Parameter("firebase_screen_class", screenClass ?? ""));
    }
    public static void SetUserProperty(string name, string property) { UserProperties[name] = property; }
}
