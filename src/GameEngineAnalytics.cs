using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the analytics service (none can be reached here): it logs each event with
/// Debug.Log and keeps it in a list.
/// </summary>
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
	public List<string> loggedEvents = new List<string>();

	public void LogEvent(string eventName, Dictionary<string, object> parameters)
	{
		LogEvent(eventName, parameters, null, null);
	}

	/// <summary>
	/// The four-argument form adds an action and a label, e.g. ("Game Play", {Type: ...}, "Play", "Quick Game").
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, object> parameters, string action, string label)
	{
		string text = eventName;
		if (parameters != null)
		{
			foreach (KeyValuePair<string, object> parameter in parameters)
			{
				text += " " + parameter.Key + "=" + parameter.Value;
			}
		}
		if (action != null)
		{
			text += " action=" + action;
		}
		if (label != null)
		{
			text += " label=" + label;
		}
		Debug.Log("Analytics: " + text);
		loggedEvents.Add(text);
	}
}
