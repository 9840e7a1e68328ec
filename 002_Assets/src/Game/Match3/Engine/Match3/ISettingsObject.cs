/*
 * Objects that configure themselves from a JSON settings object.
 */
using Newtonsoft.Json.Linq;

public interface ISettingsObject
{
	void DeserializeSettings(JObject settings);
}
