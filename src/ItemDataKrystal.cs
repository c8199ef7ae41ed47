/*
 * A note item whose text is typed out one character at a time. Tapping it adds it to the bag
 * through InventoryBag and starts the typing coroutine; opening it from the bag binds the
 * collectable and does the same. An instance that has already been picked hides itself on enable
 * unless it is the bag's copy.
 */
using UnityEngine;
using System.Collections;

using TMPro;

public class ItemDataKrystal : Item
{
    public TextMeshPro Text;

    public string m_textToPrint;
    private string m_currentText;
    private Animator m_noteAnimator;
    /// <summary>
    /// Found on first use on this object or its children, then cached.
    /// </summary>
    public Animator NoteAnimator
    {
        get
        {
            if ( m_noteAnimator == null )
            {
                m_noteAnimator = this.GetComponentInChildren<Animator>();
            }
            return m_noteAnimator;
        }
    }

    private Coroutine m_printRoutine;

    private InventoryBag m_inventory;
    public CollectableData m_collectableData;

    void OnEnable()
    {
        if ( ItemCollectableReference != null )
            if ( ItemCollectableReference.Picked == true && FromBagInventory == false )
                this.gameObject.SetActive( false );
    }

    void Start()
    {
        base.Start();
        // Loaded here but not read anywhere else.
        m_collectableData = Resources.Load<CollectableData>( "Items/CollectableData" );
        m_inventory = FindObjectOfType<InventoryBag>();

        // Cleared so that no text shows before PrintNoteText starts typing.
        Text.text = "";
    }

    public override void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit )
    {
        base.OnPointerDown( eventData, hit );
        m_inventory.PickupBagItem( this, this.ItemCollectableReference );

        StartCoroutine( PrintNoteText() );

        this.GenericSound.PlaySequence();
    }

    public override void BagOpenSetup( ItemCollectable collectable )
    {
        base.BagOpenSetup( collectable );
        StartCoroutine( PrintNoteText() );
    }

    /// <summary>
    /// Opens the note, waits one second, then types the text one character a frame.
    /// </summary>
    public IEnumerator PrintNoteText()
    {
        NoteAnimator.SetTrigger( "Open" );

        // The text comes from the collectable, so ItemCollectableReference must be set before the
        // coroutine starts.
        m_textToPrint = ItemCollectableReference.NoteText;
        yield return new WaitForSeconds( 1.0f );

        int index = 0;
        m_currentText = "";
        // One character per frame: a 120-character note takes 120 frames after the one-second
        // wait.
        while ( index < m_textToPrint.Length )
        {
            m_currentText += m_textToPrint[ index++ ];
            Text.text = m_currentText;
            yield return null;
        }
    }
}
