/*
 * Holds one promoted game entry, filled field by field in AndroidInteraction.Dalbetra_push.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class JsonObject
{
	public JsonObject()
	{
	}

	public string channel { get; set; }

	public string sku { get; set; }

	public string links { get; set; }

	public string game_icon { get; set; }

	public string game_name { get; set; }

	/// <summary>
	/// Formats all five fields into one line for logging.
	/// </summary>
	public override string ToString()
	{
		return string.Format("JsonObject:channel:{0},sku={1},links={2},game_icon={3},game_name={4}", channel, sku, links, game_icon, game_name);
	}
}
