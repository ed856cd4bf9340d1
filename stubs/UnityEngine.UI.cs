// Stand-in for the Unity engine's UI components: only the members that src/, the example and the
// tests call. Nothing is drawn; the start prints them.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color;

        public void SetNativeSize()
        {
        }
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            List<Action> calls = new List<Action>();

            public void AddListener(Action call) => calls.Add(call);

            public void Invoke() => calls.ForEach(call => call());
        }
    }
}
