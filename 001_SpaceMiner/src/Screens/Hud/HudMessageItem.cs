/*
 * Holds one line of HUD text with its fade alpha and its reveal speed in characters per second;
 * createdTime stays at DateTime.MaxValue until HudMessages stamps it when the line finishes.
 */
using System;

namespace SpaceMiner.Screens.Hud
{
    public class HudMessageItem
    {
        public DateTime createdTime;

        public string message;

        public float alpha;

        public float speed;

        public HudMessageItem(string Message)
        {
            message = Message;
            alpha = 1.0f;
            speed = 15.0f;
            createdTime = DateTime.MaxValue;
        }

        public HudMessageItem(string Message, float Speed)
        {
            message = Message;
            alpha = 1.0f;
            speed = Speed;
            createdTime = DateTime.MaxValue;
        }
    }
}
