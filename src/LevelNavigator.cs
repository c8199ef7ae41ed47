/*
 * Builds a flat list of rooms from a set of loaded scenes and shows them one at a time.
 * CreateFromScenes collects every Room under each scene's root objects, inactive ones included,
 * deactivates them all, and then activates the start room. Switching rooms deactivates the current
 * room, activates the target and hands it to ContentFrameManager, which Awake finds if none was
 * assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelNavigator : MonoBehaviour
{

    public Text DebugText;


    public ContentFrameManager m_contentFrameManager;
    public List<RoomEx> Rooms;
    public Room CurrentRoom;

    private void Awake()
    {
        if ( !m_contentFrameManager )
            m_contentFrameManager = FindObjectOfType<ContentFrameManager>();
    }

    public void CreateFromScenes( Scene[] scenes )
    {
        Rooms = new List<RoomEx>();

        foreach ( Scene scene in scenes )
        {
            ProcessScene( scene );
        }

        // Falls back to index 0 when no room is flagged; when several are flagged, the last one
        // wins. SetActiveRoom needs at least one room in the list.
        int startRoomIndex = 0;

        for ( int i = 0; i < Rooms.Count; i++ )
        {
            RoomEx roomEx = Rooms[ i ];

            roomEx.SetActive( false );
            if ( roomEx.Room.StartRoom )
            {
                startRoomIndex = i;
            }
        }

        // Set Active Room
        SetActiveRoom( startRoomIndex );
    }

    private void ProcessScene( Scene scene )
    {
        foreach ( GameObject rootObject in scene.GetRootGameObjects() )
        {
            List<RoomEx> roomsExes = FindSceneRooms( rootObject, scene );

            Rooms.AddRange( roomsExes );
        }
    }

    private List<RoomEx> FindSceneRooms( GameObject rootObject, Scene scene )
    {
        List<RoomEx> roomsExes = new List<RoomEx>();

        // Passing true includes inactive rooms; their active state is set later by
        // CreateFromScenes and SetActiveRoom.
        Room[] rooms = rootObject.GetComponentsInChildren<Room>( true );
        for ( int i = 0; i < rooms.Length; i++ )
        {
            Room room = rooms[ i ];

            RoomEx roomEx;             // Struct so no null
            roomEx.Room = room;
            roomEx.Scene = scene;

            roomsExes.Add( roomEx );
        }

        return roomsExes;
    }

    public void NavigateToRoom( Room room )
    {
        // FindIndex returns -1 for a room that isn't in the list, so the room must be one
        // collected by CreateFromScenes.
        int roomIndex = Rooms.FindIndex( ( roomEx ) => roomEx.Room == room );
        SetActiveRoom( roomIndex );
    }

    public void SetActiveRoom( int roomIndex )
    {
        RoomEx roomExParam = Rooms[ roomIndex ];
        Room room = roomExParam.Room;


        // Detach current room
        // We don't want it getting unloaded/clipped
        if ( CurrentRoom )
        {
            CurrentRoom.gameObject.SetActive( false );
        }

        CurrentRoom = room;

        room.gameObject.SetActive( true );
        m_contentFrameManager.NavigateToRoom( room );
    }

    /// <summary>
    /// Pairs a room with the scene it was collected from.
    /// </summary>
    [System.Serializable]
    public struct RoomEx
    {
        public Room Room;
        public Scene Scene;

        public void SetActive( bool state )
        {
            this.Room.gameObject.SetActive( state );
        }
    }
}
