/*
 * Keeps the list of interaction modes the player can switch between, builds a numbered toolbar for
 * them, and passes per-frame updates to the selected mode. Awake sets up every mode's UI, enables
 * the finger modes and selects the first one. Each frame, Update compares four research flags with
 * their last seen values and enables or disables the matching mode type. It then reads the number
 * keys and calls ModeUpdate on the current mode. activeModes and currentModeIndex are shared by
 * every method here, and an index of -1 means no mode is selected.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;
using VisualElements;
using UnityEngine;
using UnityEngine.SceneManagement;
using static UnityEngine.GraphicsBuffer;

public class InteractionModeSelector : MonoBehaviour
{
    /// <summary>
    /// Every mode that can ever appear; activeModes is the enabled subset in the order it was
    /// enabled, and that order is also the toolbar and number-key order.
    /// </summary>
    public List<InteractionMode> allModes;
    private List<InteractionMode> activeModes = new List<InteractionMode>();
    private int currentModeIndex = -1;
    public UIDocument uiRoot;
    private ToolbarElement toolbar;
    /// <summary>
    /// A flag triggers an enable or disable only when it differs from these values. Because
    /// lastPlatforms starts true, the first frame touches platform mode only if platform research
    /// is false, and the other three modes only if their research is true.
    /// </summary>
    private bool lastPlatforms = true;
    private bool lastPipes;
    private bool lastMachineMoving;
    private bool lastDisintegrationTool;

    void Awake()
    {
        foreach(InteractionMode m in allModes)
        {
            // Every mode gets its UI before any is enabled, so modes enabled later already have
            // their tool-info element.
            m.SetupMode(uiRoot.rootVisualElement, "bottom-right");
        }

        foreach(InteractionMode m in allModes)
            if (m is FingerInteraction)
            {
                enableMode(m);
            }
        // Activates whichever mode the finger loop put at index 0.
        SkipToMode(0);
    }

    /// <summary>
    /// Rebuilds the toolbar from scratch on every change: it removes the old element, then adds one
    /// icon per active mode labelled with its 1-based key, for example "1", "2", "3" for three
    /// modes.
    /// </summary>
    private void setupUi(int newSelectedModeIndex)
    {
        Debug.Log("Setup UI");
        var root = uiRoot.rootVisualElement;
        if (toolbar != null)
        {
            uiRoot.rootVisualElement.Remove(toolbar);
        }

        // With no active modes there is no toolbar, and the selection is cleared.
        if (activeModes.Count == 0)
        {
            SUtil.ReleaseAssert(newSelectedModeIndex == -1);
            currentModeIndex = -1;
            return;
        }

        toolbar = new VisualElements.ToolbarElement { name = "mode-toolbar" };
        int key = 1;
        foreach (InteractionMode mode in activeModes)
        {
            var ve = new VisualElement
            {
                name = "icon-" + mode.uiID
            };

            ve.AddToClassList("square-icon");
            ve.style.backgroundImage = new StyleBackground(mode.toolbarSprite);

            ve.Add(new Label() { text = key.ToString() });
            toolbar.AddSelectableElementToArray(ve);
            ++key;
        }
        root.Add(toolbar);
    }

    /// <summary>
    /// Duplicates are ignored; new modes go at the end, so the indexes of existing modes, including
    /// the current one, stay valid.
    /// </summary>
    private void enableMode(InteractionMode mode)
    {
        if (activeModes.Contains(mode)) return;
        activeModes.Add(mode);
        setupUi(0);
    }

    /// <summary>
    /// Removes a mode and keeps currentModeIndex pointing at a valid entry, which depends on
    /// whether the removed mode is the selected one.
    /// </summary>
    private void disableMode(InteractionMode mode)
    {
        if (!activeModes.Contains(mode)) return;
        int newSelectedModeIndex;
        if (activeModes[currentModeIndex] == mode)
        {
            //changing mode is required.
            if (activeModes.Count == 1)
            {
                newSelectedModeIndex = -1;
            }
            else
            {
                // With three modes and the selected mode at index 2 removed, 2 % 2 picks index 0;
                // if the selected mode was at index 1, it picks index 1, the mode that slides into
                // its place.
                newSelectedModeIndex = currentModeIndex % (activeModes.Count - 1);
            }
            activeModes.Remove(mode);
            setupUi(newSelectedModeIndex);
            mode.DeactivateMode();
            // The index is cleared after deactivation so that SkipToMode does not deactivate
            // whatever entry now sits at the old index.
            currentModeIndex = -1;
            SkipToMode(newSelectedModeIndex);
        }
        else
        {
            // The current mode object is kept because removing an earlier entry shifts it down;
            // for example, removing index 0 while index 2 is selected leaves it at index 1.
            var currentMode = activeModes[currentModeIndex];
            activeModes.Remove(mode);
            currentModeIndex = activeModes.IndexOf(currentMode);
            setupUi(currentModeIndex);
        }
    }

    private void setModeEnabled(InteractionMode mode, bool enabled)
    {
        if (enabled)
        {
            enableMode(mode);
        }
        else
        {
            disableMode(mode);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each research block toggles every mode of one type. If the selected mode is of that type
        // afterwards, the index is cleared so the check below switches to the first active mode.
        World world = SystemHolder.instance.world;
        if (world.data.researchData.platforms != lastPlatforms)
        {
            foreach (InteractionMode mode in allModes)
            {
                if (mode is PlatformInteraction)
                {
                    setModeEnabled(mode, world.data.researchData.platforms);
                    if(activeModes[currentModeIndex].GetType() == typeof(PlatformInteraction))
                    {
                        currentModeIndex = -1;
                    }
                }
            }
            lastPlatforms = world.data.researchData.platforms;
        }

        if (world.data.researchData.pipes != lastPipes)
        {
            foreach (InteractionMode mode in allModes)
            {
                if (mode is PipeInteraction)
                {
                    setModeEnabled(mode, world.data.researchData.pipes);
                    if (activeModes[currentModeIndex].GetType() == typeof(PipeInteraction))
                    {
                        currentModeIndex = -1;
                    }
                }
            }
            lastPipes = world.data.researchData.pipes;
        }

        if (world.data.researchData.machineMoving != lastMachineMoving)
        {
            foreach (InteractionMode mode in allModes)
            {
                if (mode is MoveObjectInteraction)
                {
                    setModeEnabled(mode, world.data.researchData.machineMoving);
                    if (activeModes[currentModeIndex].GetType() == typeof(MoveObjectInteraction))
                    {
                        currentModeIndex = -1;
                    }
                }
            }
            lastMachineMoving = world.data.researchData.machineMoving;
        }

        if (world.data.researchData.disintegrationTool != lastDisintegrationTool)
        {
            foreach (InteractionMode mode in allModes)
            {
                if (mode is DisintegratorTool)
                {
                    setModeEnabled(mode, world.data.researchData.disintegrationTool);
                    if (activeModes[currentModeIndex].GetType() == typeof(DisintegratorTool))
                    {
                        currentModeIndex = -1;
                    }
                }
            }
            lastDisintegrationTool = world.data.researchData.disintegrationTool;
        }

        // A cleared selection is replaced by the first active mode, and input handling waits until
        // the next frame.
        if (currentModeIndex == -1)
        {
            SkipToMode(0);
            return;
        }

        // Keys 1 to 9 map to the first nine modes and 0 to the tenth; the loop stops at ten, so
        // any further modes have no key.
        KeyCode[] keyCodes = {
         KeyCode.Alpha1,
         KeyCode.Alpha2,
         KeyCode.Alpha3,
         KeyCode.Alpha4,
         KeyCode.Alpha5,
         KeyCode.Alpha6,
         KeyCode.Alpha7,
         KeyCode.Alpha8,
         KeyCode.Alpha9,
         KeyCode.Alpha0
        };
        for (int i = 0; i < System.Math.Min(activeModes.Count, keyCodes.Length); ++i)
        {
            // Pressing the key of the mode that is already selected does nothing.
            if (Input.GetKeyDown(keyCodes[i]) && activeModes.Count >= i && currentModeIndex != i)
            {
                // Returning here means the newly selected mode gets its first ModeUpdate on the
                // next frame.
                SkipToMode(i);
                return;
            }
        }


        if (activeModes[currentModeIndex] != null)
            activeModes[currentModeIndex].ModeUpdate();
    }

    /// <summary>
    /// Activates the mode at the given index, moves the toolbar highlight to it and stores the
    /// index, deactivating the previous mode first.
    /// </summary>
    private void SkipToMode(int mode)
    {
        if (currentModeIndex != -1)
            activeModes[currentModeIndex].DeactivateMode();
        var newMode = activeModes[mode];
        if (currentModeIndex != -1 && newMode == activeModes[currentModeIndex])
        {
            return;
        }
        newMode.ActivateMode();
        toolbar.SelectByIndex(mode);
        currentModeIndex = mode % activeModes.Count;
    }

    private void ChangeMode(int step)
    {
        // Adding Count before the modulo keeps the result non-negative, so with three modes,
        // stepping -1 from index 0 gives (3 + 0 - 1) % 3 = 2.
        SkipToMode((activeModes.Count + currentModeIndex + step) % activeModes.Count);
    }
}
