using UnityEngine;
using System.Linq;
using System.Collections.Generic;


/// <summary>
/// A locked lock outputs 1 only for one of the listed key values; an unlocked lock passes the key
/// straight through.
/// </summary>
public class SignalFromLock : SignalSourceBase 
{
    public string KeyValueStr = "";
    public bool Locked = false;
    public float KeyValue = 0.0f;
    private List<float> KeyValues;


	// Use this for initialization
	protected void Start () 
    {
        if (KeyValueStr != "")
        {
            // Comma-separated list, for example "1,3.5" gives keys 1 and 3.5. Parsing uses the
            // invariant culture (a point for decimals) and throws on a bad entry.
            string[] values = KeyValueStr.Split(',');
            if (values.Length != 0)
            {
                var floatValues = values.Select(x => System.Convert.ToSingle(x, System.Globalization.CultureInfo.InvariantCulture));
                KeyValues = floatValues.ToList();
            }
        }

        // With no keys given, the list falls back to -1, which acts as the only accepted key.
        if (KeyValues == null || KeyValues.Count == 0)
        {
            KeyValues = new List<float>();
            KeyValues.Add(-1.0f);
        }

        base.Start();
    }

    public void TryKeyValue(float keyValue)
    {
        if (Locked)
        {
            // This is an exact float match, so keys must equal the stored values bit for bit.
            Value = (KeyValues.Contains(keyValue)) ? 1.0f : 0.0f;
        }
        else
        {
            Value = keyValue;
        }
    }
}
