/*
 * Each frame maps the ARToggle state and ARPlacement tracking quality onto UI panel visibility,
 * and tells the ContentFrameManager whether content should be shown. The zoom-out button follows
 * the zoom state. The preparing, leaving, playing and fallback panels each match toggle states,
 * with playing covering both placed states.
 */
using UnityEngine;

public class LevelUIManager : MonoBehaviour
{
    public GameObject m_ARPrepareUI;
    public GameObject m_NonARFallback;
    public GameObject m_ARLeavingUI;
    public GameObject m_ARPlayingUI;
    public GameObject m_PlacementTrackingWeakUI;
    public GameObject m_PlacementTrackingStrongUI;
    public GameObject m_ZoomOutButton;
    public LevelStateManager m_LevelStateManager;
    public ContentFrameManager m_ContentFrameManager;

    public InventoryInspect m_inventoryInspect;
    public ARPlacement m_ARPlacement;
    public ARToggle m_ARToggle;

    private void Update()
    {
        m_ZoomOutButton.SetActive(m_ContentFrameManager.IsZoomed);

        bool prepare = m_ARToggle.State == ARToggle.States.Enabled_Preparing;
        bool leaving = m_ARToggle.State == ARToggle.States.Enabled_Leaving;

        bool playing = m_ARToggle.State == ARToggle.States.Enabled_Placed || m_ARToggle.State == ARToggle.States.Disabled_Placed;
        bool nonAR = m_ARToggle.State == ARToggle.States.Disabled_FallbackSolution;
        bool placing = m_ARToggle.IsPlacingARContent;
        
        m_ARPrepareUI.SetActive(prepare);
        m_NonARFallback.SetActive(nonAR);
        m_ARLeavingUI.SetActive(leaving);
        m_ARPlayingUI.SetActive(playing);

        m_ARPlacement.gameObject.SetActive(placing);
        // Tracking indicators show only while placing; the weak and strong flags are read
        // independently.
        m_PlacementTrackingWeakUI.SetActive(placing && m_ARPlacement.HasWeakTracking);
        m_PlacementTrackingStrongUI.SetActive(placing && m_ARPlacement.HasStrongTracking);

        bool arContentVisible = !m_ARToggle.IsAREnabled || m_ARToggle.IsARContentPlaced;
        bool hasValidPlacement = placing && m_ARPlacement.HasStrongTracking;
        // Content shows when AR is off, once it is placed, while preparing, or while placing with
        // strong tracking; e.g. AR on, content unplaced and placing with weak tracking gives
        // false.
        bool userCanInteractWithARContent = arContentVisible || prepare || hasValidPlacement; 

        m_ContentFrameManager.SetContentVisibility(userCanInteractWithARContent);
    }
}
