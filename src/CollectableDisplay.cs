/*
 * Fills two found-over-total counters, for the data crystals and the relics recorded for
 * LevelToTrack, computed once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectableDisplay : MonoBehaviour
{
    public CollectableData Data;
    public Level LevelToTrack;
    public Text DataKrystalText;
    public Text RelicText;

    private void Start()
    {
        // Both texts stay empty if no entry in Data matches LevelToTrack.
        DataKrystalText.text = "";
        RelicText.text = "";

        int keysFound = 0;
        int totalKeys = 0;
        int foundRelics = 0;
        int totalRelics = 0;

        foreach (var data in Data.CollectableLevels)
        {
            if (data.Level == LevelToTrack)
            {
                // For example, 3 crystals with 2 picked and 1 unpicked relic show 2/3 and 0/1.
                totalKeys = data.DataKrystals.Count;
                foreach (var key in data.DataKrystals)
                {
                    if (key.Picked)
                    {
                        keysFound++;
                    }
                }

                totalRelics = data.Relics.Count;
                foreach (var relic in data.Relics)
                {
                    if (relic.Picked)
                    {
                        foundRelics++;
                    }
                }
                DataKrystalText.text = keysFound.ToString() + "/" + totalKeys.ToString();
                RelicText.text = foundRelics.ToString() + "/" + totalRelics.ToString();

                // Only the first matching level entry is counted.
                return;
            }
        }
    }
}
