/*
 * Holds a Level reference for other code to read and has no behaviour of its own.
 */
using UnityEngine;

public class ChapterEndUI : MonoBehaviour
{
    public Level LevelReference;
}
