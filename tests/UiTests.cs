/*
 * Drives the game's UI and activation components as play would: each test builds objects in the
 * scene-load callback, wires counters or lists through AddPersistentListener, then runs frames,
 * simulated seconds or key presses and checks active flags, texts, colours and event counts.
 * Several checks depend on timing, since World.Seconds runs CeilToInt(seconds / FrameTime) frames
 * and some effects only show after the next frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Build;

public class UiTests
{
    [Fact]
    public void MenuStatesGoForwardAndBackThroughTheirHistory()
    {
        World.Start();
        ObjectStateManager menu = null;
        int changes = 0;
        World.Load(() =>
        {
            menu = World.Add<ObjectStateManager>("Menu");
            menu.StartState = Go("Title", menu.transform);
            Go("Levels", menu.transform);
            Go("Options", menu.transform);
            // changes counts every OnStateChange, including the one for entering the start state.
            menu.OnStateChange.AddPersistentListener(() => changes++);
        });
        Assert.Equal("Title", menu.CurStateName);
        Assert.True(menu.StartState.activeSelf);
        menu.GoNext();
        Assert.Equal("Levels", menu.CurStateName);
        Assert.False(menu.StartState.activeSelf);
        menu.GotoState(menu.transform.Find("Options").gameObject);
        // GoBack returns to Levels, the state before the GotoState jump, activating it again and
        // hiding Options.
        menu.GoBack();
        Assert.Equal("Levels", menu.CurStateName);
        Assert.True(menu.transform.Find("Levels").gameObject.activeSelf);
        Assert.False(menu.transform.Find("Options").gameObject.activeSelf);
        // GotoStateWithPop goes to Options without keeping Levels in the history, so the next
        // GoBack lands on Title.
        menu.GotoStateWithPop("Options");
        menu.GoBack();
        Assert.Equal("Title", menu.CurStateName);
        // GoPrev from Title, the first child, is expected to wrap to Options, the last.
        menu.GoPrev();
        Assert.Equal("Options", menu.CurStateName);
        // Six navigation calls plus entering the start state give the expected seven changes.
        Assert.Equal(7, changes);
    }

    [Fact]
    public void NestedStatesBuildTheirPath()
    {
        World.Start();
        ObjectStateManager inner = null;
        Text debug = null;
        World.Load(() =>
        {
            var outer = World.Add<ObjectStateManager>("Outer", o => o.StateDebugText = debug = Go("Debug").Add<Text>());
            outer.StartState = Go("Intro", outer.transform);
            inner = Go("Inner", outer.StartState.transform).Add<ObjectStateManager>();
            inner.StartState = Go("Level1", inner.transform);
        });
        // The path joins the outer and inner state names with a dot, and the outer manager's
        // StateDebugText shows the same string.
        Assert.Equal("Intro.Level1", inner.BuildStatePath());
        Assert.Equal("Intro.Level1", debug.text);
    }

    [Fact]
    public void TogglesHintsTimersAndCooldownsFireAsSet()
    {
        World.Start();
        ToggleEvents toggle = null;
        UIHint hint = null;
        TimerEvent timer = null;
        Button button = null;
        OptionsPCOpen options = null;
        var fired = new List<string>();
        World.Load(() =>
        {
            toggle = World.Add<ToggleEvents>("Toggle");
            var on = new ToggleEvents.ToggleSettings { Event = new UnityEvent() };
            on.Event.AddPersistentListener(() => fired.Add("on"));
            var off = new ToggleEvents.ToggleSettings { Event = new UnityEvent() };
            off.Event.AddPersistentListener(() => fired.Add("off"));
            toggle.OnToggle.Add(on);
            toggle.OffToggle.Add(off);
            options = World.Add<OptionsPCOpen>("Options", o => o.OptionsToggle = toggle);
            hint = World.Add<UIHint>("Hint", h => { h.HintObject = Go("Bubble"); h.HintText = Go("Text").Add<Text>(); });
            timer = World.Add<TimerEvent>("Timer", t => { t.TimeToEvent = 1; t.TimeDisplay = Go("Clock").Add<TextMeshPro>(); });
            timer.OnTimeEvent.AddPersistentListener(() => fired.Add("time"));
            button = Go("Button").Add<Image>().gameObject.Add<Button>();
            button.gameObject.Add<ButtonCooldown>(c => c.CooldownTime = 0.5f);
        });
        // Loading already fires the off event once, so the toggle starts off.
        Assert.Equal(new[] { "off" }, fired);
        // Escape is held for one frame with OptionsPCOpen watching the toggle; that press and the
        // DoToggle after it are expected to give on, then off.
        EngineHost.Key(KeyCode.Escape, true);
        EngineHost.Frame();
        EngineHost.Key(KeyCode.Escape, false);
        toggle.DoToggle();
        Assert.Equal(new[] { "off", "on", "off" }, fired);
        Assert.False(hint.HintObject.activeSelf);
        hint.DisplayConversationHint("Try the lever");
        // A hide straight after showing leaves the hint visible; the same call after 0.3 seconds
        // hides it, so hiding is held back for a short time after a show.
        hint.HideConversationHint();
        Assert.True(hint.HintObject.activeSelf);
        World.Seconds(0.3f);
        hint.HideConversationHint();
        Assert.False(hint.HintObject.activeSelf);
        World.Seconds(0.8f);
        // 0.3 plus 0.8 seconds of waits pass the one-second TimeToEvent, so the fourth entry is
        // time and the display reads 0.
        Assert.Equal("time", fired[3]);
        Assert.Equal("0", timer.TimeDisplay.text);

        // A click disables the button for its 0.5-second CooldownTime, and 0.6 seconds later it is
        // interactable again.
        button.onClick.Invoke();
        Assert.False(button.interactable);
        World.Seconds(0.6f);
        Assert.True(button.interactable);
    }

    [Fact]
    public void SubtitlesFadeOutTheOldTextBeforeShowingTheNew()
    {
        World.Start();
        TextFade fade = null;
        World.Load(() => fade = World.Add<TextFade>("Subtitles", f => { f.FadeText = Go("Text").Add<Text>(); f.AutoFade = true; f.AutoFadeTime = 1; }));
        fade.NewFadeText("Hello");
        World.Seconds(0.3f);
        Assert.Equal("Hello", fade.FadeText.text);
        Assert.True(fade.IsBlack);
        // A new text while the old one shows keeps Hello for the first frame and switches to World
        // within half a second, after the old text has faded.
        fade.NewFadeText("World");
        EngineHost.Frame();
        Assert.Equal("Hello", fade.FadeText.text);
        World.Seconds(0.5f);
        Assert.Equal("World", fade.FadeText.text);
        // With AutoFade on, the text is clear once AutoFadeTime has passed after it showed.
        World.Seconds(1.5f);
        Assert.True(fade.IsClear);
    }

    [Fact]
    public void ActivationsMergeMirrorAndFireEvents()
    {
        World.Start();
        GameObject target = null, proxyObject = null, viewed = null;
        ActivationMerger merger = null;
        int enabled = 0, disabled = 0, animationEvents = 0;
        AngleActivation angle = null;
        World.Load(() =>
        {
            target = Go("Target");
            merger = target.Add<ActivationMerger>(m => m.Target = Go("Panel"));
            proxyObject = Go("Proxy");
            proxyObject.Add<ActivationProxy>(p => p.Target = target);
            var trigger = World.Add<ActivationTrigger>("Trigger");
            trigger.OnEnableEvent.AddPersistentListener(() => enabled++);
            trigger.OnDisableEvent.AddPersistentListener(() => disabled++);
            trigger.gameObject.Add<AnimationEventActivation>().EventOnAnimationEvent.AddPersistentListener(() => animationEvents++);
            viewed = Go("Sign");
            angle = World.Add<AngleActivation>("Angle", a =>
            {
                a.FromObject = Go("Viewer").transform;
                a.Target = Go("Spot", null, new Vector3(0, 0, 5)).transform;
                a.ActivationObjects.Add(viewed);
            });
        });
        // Off then on within one frame leaves Target active; a single off takes effect only on the
        // next frame, so requests are merged per frame.
        merger.SetActive(false);
        merger.SetActive(true);
        EngineHost.Frame();
        Assert.True(merger.Target.activeSelf);
        merger.SetActive(false);
        Assert.True(merger.Target.activeSelf);
        EngineHost.Frame();
        Assert.False(merger.Target.activeSelf);

        // The proxy passes its own activation to target, whose merger drives the panel, so the
        // panel follows the proxy one frame later.
        proxyObject.SetActive(false);
        EngineHost.Frame();
        Assert.False(merger.Target.activeSelf);
        proxyObject.SetActive(true);
        EngineHost.Frame();
        Assert.True(merger.Target.activeSelf);

        var triggerObject = GameObject.Find("Trigger");
        triggerObject.SetActive(false);
        triggerObject.SetActive(true);
        triggerObject.GetComponent<AnimationEventActivation>().DoEvent();
        // Enable fires at load and again on reactivation, disable once, and DoEvent raises
        // EventOnAnimationEvent once.
        Assert.Equal((2, 1, 1), (enabled, disabled, animationEvents));

        Assert.True(viewed.activeSelf);
        // Turning the viewer 90 degrees about Y points it away from the spot five units ahead, so
        // the linked object is deactivated.
        angle.FromObject.rotation = Quaternion.Euler(0, 90, 0);
        EngineHost.Frame();
        Assert.False(viewed.activeSelf);
    }

    [Fact]
    public void AnimationsStartInTheirDirectedOrderAndIconsAndTextsSwitch()
    {
        World.Start();
        DirectedAnimationStarter director = null;
        Animator first = null, second = null;
        IconChanger icons = null;
        TextMeshProTextSwitcher texts = null;
        UIButtonPressSettings press = null;
        Image a = null, b = null;
        World.Load(() =>
        {
            director = World.Add<DirectedAnimationStarter>("Director");
            director.AnimSequence.Add(new DirectedAnimationStarter.AnimatorSequenceStarterSettings { Anim = first = Go("First").Add<Animator>(), Time = 0, AdditionalEvent = new UnityEvent() });
            director.AnimSequence.Add(new DirectedAnimationStarter.AnimatorSequenceStarterSettings { Anim = second = Go("Second").Add<Animator>(), Time = 1, AdditionalEvent = new UnityEvent() });
            icons = World.Add<IconChanger>("Icons", i => { i.RendererToChange = Go("Icon").Add<SpriteRenderer>(); i.Icons.Add(new Sprite()); });
            texts = World.Add<TextMeshProTextSwitcher>("Texts", t =>
            {
                t.TextToSwitch = Go("Label").Add<TextMeshPro>();
                t.Texts.Add(new TextMeshProTextSwitcher.TextSettings { Text = "One" });
                t.Texts.Add(new TextMeshProTextSwitcher.TextSettings { Text = "Two" });
            });
            press = World.Add<UIButtonPressSettings>("Buttons");
            foreach (string name in new[] { "A", "B" })
            {
                var holder = Go(name + "Holder");
                holder.Add<Animator>();
                var image = Go(name, holder.transform).Add<Image>();
                if (name == "A") a = image; else b = image;
                press.Buttons.Add(new UIButtonPressSettings.ButtonsChangeSettings { ImageToColor = image, CanvasToSort = holder.Add<Canvas>() });
            }
        });
        // Nothing starts before StartSequence; after it, First, at time 0, gets Start within half
        // a second, and Second, at time 1, only after 1.1 seconds in all.
        World.Seconds(0.5f);
        Assert.Empty(first.triggered);
        director.StartSequence();
        World.Seconds(0.5f);
        Assert.Equal(new[] { "Start" }, first.triggered);
        Assert.Empty(second.triggered);
        World.Seconds(0.6f);
        Assert.Equal(new[] { "Start" }, second.triggered);

        icons.ChangeIcon();
        Assert.Same(icons.Icons[0], icons.RendererToChange.sprite);
        // Three switches over two entries end on One, so the switcher wraps round its list.
        texts.SwitchToNext();
        texts.SwitchToNext();
        texts.SwitchToNext();
        Assert.Equal("One", texts.TextToSwitch.text);

        // Activating b after a sets a back to grey with sorting order 40 and gives b white, order
        // 41 and the Pressed bool, so only the last activated button shows as pressed.
        press.Activate(a);
        press.Activate(b);
        Assert.Equal((Color.grey, 40), (a.color, press.Buttons[0].CanvasToSort.sortingOrder));
        Assert.Equal((Color.white, 41), (b.color, press.Buttons[1].CanvasToSort.sortingOrder));
        Assert.False(a.transform.parent.GetComponent<Animator>().GetBool("Pressed"));
        Assert.True(b.transform.parent.GetComponent<Animator>().GetBool("Pressed"));
    }
}
