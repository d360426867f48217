/*
 * Panel that sends a typed command string to the server. Start wires the input field and the
 * button. Both input callbacks copy the text into _cmd and enable Send only when it is non-empty.
 * A click wraps _cmd in a PmCmdReq, serializes it with Protobuf and sends it through the
 * GameController singleton.
 */
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Fennono;

namespace EvviDor.UI
{
    public class TestPM : EvviDor.Shared.Tool.Singleton<TestPM>
    {
        public Button SendBtn;
        public InputField PmCmdIpf;

        private Client.GameController _controller;
        private string _cmd;
        
        void Start()
        {
            _controller = EvviDor.Shared.Tool.Singleton<Client.GameController>.Instance;
            _cmd = string.Empty;
            // Send starts disabled because _cmd starts empty.
            SendBtn.interactable = false;
            SendBtn.onClick.AddListener(OnSendBtnClicked);
            PmCmdIpf.onValueChanged.AddListener(OnPmCmdIpfValueChanged);
            PmCmdIpf.onEndEdit.AddListener(OnPmCmdIpfEndEdit);
        }

        // event:
        void OnPmCmdIpfValueChanged(string str)
        {
            _cmd = str;
            SendBtn.interactable = !string.IsNullOrEmpty(_cmd);
        }
        void OnPmCmdIpfEndEdit(string str)
        {
            _cmd = str;
            SendBtn.interactable = !string.IsNullOrEmpty(_cmd);
        }

        void OnSendBtnClicked()
        {
            PmCmdReq pmCmd = new PmCmdReq { Cmd = _cmd };
            _controller.SendRequest(EMsgType.MsgPmCmd, pmCmd.ToByteArray());
        }
    }
}
