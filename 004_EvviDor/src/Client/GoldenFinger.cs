/*
 * Builds a debug button panel by reflection: each non-public instance method with a Gf prefix gets
 * a cloned button that calls it. Most handlers send a Finger message over BattleClient's client on
 * the reliable channel. The message carries a command string equal to the handler's name and, for
 * some handlers, a number parsed from the input field. StartMessage and FinishMessage must bracket
 * each message. GfShowFps acts locally on the Console instead.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class GoldenFinger : MonoBehaviour
    {
        public GameObject feature;
        public InputField input;
        public GridLayoutGroup grid;
        public Button button;
        /// <summary>
        /// Shared by every sending Gf handler; each one writes only between StartMessage and
        /// FinishMessage.
        /// </summary>
        private readonly NetworkWriter writer = new NetworkWriter();

        private void Awake()
        {
            LoadGoldenFinger();
        }

        private void LoadGoldenFinger()
        {
            // Non-public instance methods are scanned, and the Gf prefix filter below picks the
            // button handlers.
            var methods = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);
            foreach (var method in methods)
            {
                if (method.Name.StartsWith("Gf") == false) continue;
                var btn = Instantiate(button, grid.transform, false);
                // A Gf method with parameters or a return value would make CreateDelegate throw
                // here.
                var act = (Action) Delegate.CreateDelegate(typeof(Action), this, method);
                btn.onClick.AddListener(() => act());
                // Drops the two-letter prefix, so GfHeadShot is labelled HeadShot.
                btn.GetComponentInChildren<Text>().text = method.Name.Remove(0, 2);
                btn.gameObject.SetActive(true);
            }
        }

        public void Open()
        {
            // Shows or hides the button panel, flipping its current state.
            feature.SetActive(!feature.activeSelf);
        }

        private void StartMessage()
        {
            writer.StartMessage(Msg.Finger);
        }

        private void FinishMessage()
        {
            writer.FinishMessage();
            BattleClient.instance.client.SendWriter(writer, Krowten.Core.Channel.Reliable);
        }

        private void GfShowFps()
        {
            // Console's Update turns itself back off while its showFps is false, so this toggle
            // keeps the readout visible only when showFps is set.
            Console.Instance.enabled = !Console.Instance.enabled;
        }

        private void GfCreateItem()
        {
            var ret = int.TryParse(input.text, out var value);
            // If the number cannot be parsed, nothing is sent.
            if (ret == false) return;
            StartMessage();
            // The command name goes first, then the parsed argument.
            writer.Write("GfCreateItem");
            writer.Write(value);
            FinishMessage();
        }

        private void GfMoveSpeed()
        {
            var ret = float.TryParse(input.text, out var value);
            if (ret == false) return;
            StartMessage();
            writer.Write("GfMoveSpeed");
            writer.Write(value);
            FinishMessage();
        }

        private void GfHeadShot()
        {
            StartMessage();
            writer.Write("GfHeadShot");
            FinishMessage();
        }

        private void GfAddHostile()
        {
            StartMessage();
            writer.Write("GfAddHostile");
            // Unlike GfCreateItem, bad input still sends the command, with 0 as the argument.
            var ret = int.TryParse(input.text, out var value);
            if (ret)
            {
                writer.Write(value);
            }
            else
            {
                writer.Write(0);
            }
            FinishMessage();
        }

        private void GfAddAlly()
        {
            StartMessage();
            writer.Write("GfAddAlly");
            var ret = int.TryParse(input.text, out var value);
            if (ret)
            {
                writer.Write(value);
            }
            else
            {
                writer.Write(0);
            }
            FinishMessage();
        }

        private void GfSuicide()
        {
            StartMessage();
            writer.Write("GfSuicide");
            FinishMessage();
        }

        private void GfResetSkillCd()
        {
            StartMessage();
            writer.Write("GfResetSkillCd");
            FinishMessage();
        }

        private void GfSickness()
        {
            StartMessage();
            writer.Write("GfSickness");
            FinishMessage();
        }

        private void GfOverLord()
        {
            StartMessage();
            writer.Write("GfOverLord");
            FinishMessage();
        }
    }
}
