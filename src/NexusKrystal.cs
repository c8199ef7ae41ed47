using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Controls the Nexus Krystal to start the collection mini game.
/// </summary>
public class NexusKrystal : MonoBehaviour
{
    /// <summary>
    /// Tells at which state is the krystal.
    /// </summary>
    public enum NexusKrystalState
    {
        // The krystal is infected with the Red Mana.
        Infected,

        // The krystal has been charged with green mana.
        Charged,

        // The krystal is breaking and is ready to receive the packages.
        ReadyToCleanse,

        // The krystal is almost completely assembled, and the player is charging it hard so it gets completely cleansed.
        DoingTheCleanse,

        // The krystal is cleansed, the game is completed.
        Cleansed,
    }

    // The current state of this krystal.
    public NexusKrystalState CurrentState;

    // The animator that holds the animations of the Nexus.
    public Animator NexusAnimator;

    // The animator that holds the animations of the batteries.
    public Animator BatteryAnimator;

    // The rocks that rotates around the Nexus.
    public List<RotationRocks> EnergyRocks;

    // The particle that will spawn when a rock is cleansed.
    public ParticleSystem CleanseTapEffect;

    // The particle that will spawn when the nexus starts rotating.
    public ParticleSystem StartSpinEffect;

    // The speed of rotation of the rocks.
    private float m_rotationSpeed = 0;

    // Call this when the nexus starts to be charged.
    public UnityEvent OnChargeStart;

    // A few private bool to track which packages were assembled already.
    private bool m_package1Cleansed;
    private bool m_package2Cleansed;
    private bool m_package3Cleansed;
    private bool m_package4Cleansed;
    private bool m_package5Cleansed;

    /// <summary>
    /// Rocks start non-interactive; Charge makes them spinnable and Break locks them again.
    /// </summary>
    private void Start()
    {
        SetRotationRocksInteraction(false);
    }

    private void FixedUpdate()
    {
        // Rotate turns by degrees per physics step, so at the default 50 steps per second a speed
        // of 5 is 250 degrees per second, times each rock's sign.
        foreach (RotationRocks rock in EnergyRocks)
        {
            rock.RockPhys.transform.Rotate(0f, m_rotationSpeed * rock.DirSign, 0f);
        }

        if (CurrentState == NexusKrystalState.DoingTheCleanse)
        {
            // Time.deltaTime here is the fixed step, so the speed grows by one per second, e.g.
            // from 5 to 7 after two seconds of cleansing.
            m_rotationSpeed += Time.deltaTime * 1f;
        }

        // Breaking needs every rock spun by the player at 0.8 or more; one slow rock returns early
        // and the whole check repeats next step.
        if (CurrentState == NexusKrystalState.Charged)
        {
            foreach (RotationRocks rock in EnergyRocks)
            {
                Rigidbody rb = rock.RockPhys.GetComponent<Rigidbody>();
                if (rb.angularVelocity.magnitude < 0.8f)
                {
                    return;
                }

                // The sign of the player's spin is kept so the scripted rotation after breaking
                // keeps each rock's direction.
                rock.DirSign = Mathf.Sign(rb.angularVelocity.y);
            }
            Break();
        }
    }

    /// <summary>
    /// Starts to charge the krystal.
    /// </summary>
    public void Charge()
    {
        // Only acts from Infected, so repeated calls don't fire OnChargeStart or the battery
        // trigger again.
        if (CurrentState == NexusKrystalState.Infected)
        {
            OnChargeStart.Invoke();

            // Set the state to the charged one.
            CurrentState = NexusKrystalState.Charged;

            BatteryAnimator.SetTrigger("Charge");

            SetRotationRocksInteraction(true);

            // Give a small push to rotate the rocks when charging.
            m_rotationSpeed = 0.1f;

            foreach (RotationRocks rock in EnergyRocks)
            {
                // Each rock needs a ParticleSystem on itself or a child, or Play is called on
                // null.
                ParticleSystem ps = rock.RockPhys.GetComponentInChildren<ParticleSystem>();
                ps.Play();
            }
        }
    }

    /// <summary>
    /// Breaks the Krystal when it's fully charged, so it can be cleansed.
    /// </summary>
    public void Break()
    {
        // The guard makes extra calls from FixedUpdate harmless once the state has moved on.
        if (CurrentState == NexusKrystalState.Charged)
        {
            // Let's command the rocks to rotate faster.
            m_rotationSpeed = 5f;

            // We are now ready to cleanse.
            CurrentState = NexusKrystalState.ReadyToCleanse;
            NexusAnimator.SetTrigger("Break");

            // Rocks are locked so the scripted spin at speed 5 drives them instead of physics.
            SetRotationRocksInteraction(false);

            StartSpinEffect.Play();
        }
    }

    /// <summary>
    /// Assembles a cleansing package when the Krytal is in a cleansible state.
    /// </summary>
    public void AssemblePackage(int packageNumber)
    {
        // Packages are numbered 1 to 5; any other number skips the switch and never counts toward
        // completion.
        if (CurrentState == NexusKrystalState.ReadyToCleanse)
        {
            NexusAnimator.SetTrigger("Assemble" + packageNumber.ToString());

            switch (packageNumber)
            {
                case 1:
                    // A package already assembled returns here so the tap effect and the final
                    // check don't repeat.
                    if (m_package1Cleansed)
                    {
                        return;
                    }
                    else
                    {
                        m_package1Cleansed = true;
                    }
                    break;
                case 2:
                    if (m_package2Cleansed)
                    {
                        return;
                    }
                    else
                    {
                        m_package2Cleansed = true;
                    }
                    break;
                case 3:
                    if (m_package3Cleansed)
                    {
                        return;
                    }
                    else
                    {
                        m_package3Cleansed = true;
                    }
                    break;
                case 4:
                    if (m_package4Cleansed)
                    {
                        return;
                    }
                    else
                    {
                        m_package4Cleansed = true;
                    }
                    break;
                case 5:
                    if (m_package5Cleansed)
                    {
                        return;
                    }
                    else
                    {
                        m_package5Cleansed = true;
                    }
                    break;
            }

            NexusAnimator.SetTrigger("Assemble" + packageNumber.ToString());

            CleanseTapEffect.Play();

            // if all are true, we are ready to cleanse!
            if (m_package1Cleansed && m_package2Cleansed && m_package3Cleansed && m_package4Cleansed && m_package5Cleansed)
            {
                CurrentState = NexusKrystalState.DoingTheCleanse;
                NexusAnimator.SetTrigger("Assemble");
            }
        }
    }

    /// <summary>
    /// Enables or disable the rotation rocks interactions.
    /// </summary>
    public void SetRotationRocksInteraction(bool state)
    {
        foreach (RotationRocks rock in EnergyRocks)
        {
            rock.RockPhys.enabled = state;
        }
    }

    /// <summary>
    /// Sets the Nexus to its cleansed state and completes the missions.
    /// </summary>
    public void CompleteCleanse()
    {
        // Unlike the other steps, this has no state guard and works from any state.
        CurrentState = NexusKrystalState.Cleansed;

        m_rotationSpeed = 0.1f;
        foreach (RotationRocks rock in EnergyRocks)
        {
            ParticleSystem ps = rock.RockPhys.GetComponentInChildren<ParticleSystem>();
            ps.Stop();
        }


        // Completes the mission.
        if (UIFinish.Instance)
        {
            UIFinish.Instance.LevelFinishWithSurvey();
        }
    }

    // A class to contain the rocks that rotates around the Nexus and the sign of the rotation direction.
    [System.Serializable]
    public class RotationRocks
    {
        // The rock.
        public InteractablePhys RockPhys;

        // -1 or 1.
        public float DirSign = 0;
    }
}
