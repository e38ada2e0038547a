// What a player does and sees, through the engine stand-in's Host: the start's commands, which
// the tests use too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    public const float FrameTime = 0.02f;

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Host.Frame(FrameTime);
    }

    // 0.4 s of frames, enough for falling tiles to land and short enough for two back presses to
    // quit; where an answer from the network is awaited, frames until it is in, then 0.4 s more.
    public static void Settle()
    {
        Wait(0.4f);
        if (!Host.Waiting) return;
        for (int i = 0; i < 500 && Host.Waiting; i++)
        {
            Thread.Sleep(10);
            Host.Frame(FrameTime);
        }
        Wait(0.4f);
    }

    static T Get<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    // Presses the active, interactable Button or Toggle of that name, as a tap would.
    public static bool Click(string name)
    {
        Button button = Get<Button>(name);
        Toggle toggle = Get<Toggle>(name);
        if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else return false;
        return true;
    }

    public static bool Type(string name, string text)
    {
        InputField field = Get<InputField>(name);
        if (field == null) return false;
        field.text = text;
        field.onEndEdit.Invoke(field.text);
        return true;
    }

    public static bool Slide(string name, float value)
    {
        Slider slider = Get<Slider>(name);
        if (slider == null) return false;
        slider.value = value;
        return true;
    }

    // The Escape key, the back key, down for one frame.
    public static void Back()
    {
        Host.KeyDown(KeyCode.Escape);
        Host.Frame(FrameTime);
    }

    // The mouse goes down at the first world point, moves through the others a frame each, and
    // goes up at the last.
    public static void Drag(params Vector3[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Host.Mouse(Host.WorldToScreenPoint(points[i]), i == 0, false);
            Host.Frame(FrameTime);
        }
        Host.Mouse(Host.WorldToScreenPoint(points[points.Length - 1]), false, true);
        Host.Frame(FrameTime);
    }

    // The tiles on the board: those whose sprite is shown.
    public static List<ObjectController> Tiles()
    {
        List<ObjectController> tiles = new List<ObjectController>();
        foreach (GameObject go in Host.Objects)
        {
            ObjectController tile = go.GetComponent<ObjectController>();
            if (tile != null && go.GetComponent<SpriteRenderer>().enabled) tiles.Add(tile);
        }
        return tiles;
    }

    static int shownUrls;

    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        foreach (GameObject go in Host.Objects)
        {
            if (!go.activeInHierarchy) continue;
            string n = go.name;
            Text text = go.GetComponent<Text>();
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            InputField field = go.GetComponent<InputField>();
            Slider slider = go.GetComponent<Slider>();
            Animator animator = go.GetComponent<Animator>();
            string path = go.transform.parent == null ? n : go.transform.parent.name + "/" + n;
            if (text != null) s.AppendLine("text " + path + ": " + (text.text ?? "").Replace("\n", " "));
            if (button != null) s.AppendLine("button " + n + (button.interactable ? "" : " (locked)"));
            if (toggle != null) s.AppendLine("toggle " + n + ": " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " (locked)"));
            if (field != null) s.AppendLine("field " + n + ": " + field.text);
            if (slider != null) s.AppendLine("slider " + n + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
            if (animator != null) s.AppendLine("animator " + n + ": " + Host.Describe(animator));
        }
        foreach (ObjectController tile in Tiles())
            s.AppendLine("tile " + (Helpers.ObjectType)tile.Mtype + " at " + tile.transform.position);
        bool banner = AdMobBannerController.bannerView != null && AdMobBannerController.bannerView.IsShown;
        s.AppendLine("banner: " + (banner ? "shown" : "hidden"));
        for (; shownUrls < Host.OpenedUrls.Count; shownUrls++) s.AppendLine("opened " + Host.OpenedUrls[shownUrls]);
        if (Host.QuitCalled) s.AppendLine("quit");
        return s.ToString();
    }
}
