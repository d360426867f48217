using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using EvviDor.Client;
using EvviDor.Model;
using EvviDor.Stubs;
using Fennono;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace EvviDor.Tests
{
    /// The program as the player runs it, against the master server stand-in on a free loopback port: the player's
    /// scene table and prefab table, frames run until a condition, the user's clicks and typing through the player's
    /// commands, and a fresh PlayerPrefs folder.
    public sealed class LoginHarness : IDisposable
    {
        public readonly MasterServer server = new MasterServer();
        readonly string prefs = Directory.CreateTempSubdirectory("evvidor-prefs").FullName;
        TcpClient wire;

        public LoginHarness()
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", prefs);
            // A fresh program's master client (with no requests queued for a connect) and models.
            MasterClient.instance = new MasterClient();
            Models.player = new PlayerModel();
            Models.room = new MatchRoomModel();
            Models.team = new TeamModel();
            server.Start(0);
            Environment.SetEnvironmentVariable("EVVIDOR_MASTER_PORT", server.Port.ToString());
            SceneManager.sceneProvider = UnityPlayer.Scenes.Build;
            Resources.prefabMade = UnityPlayer.Prefabs.Dress;
            Host.onFrame += Typed;
        }

        /// Starts the program (the first scene) and runs it until the login screen shows.
        public void Start()
        {
            SceneManager.LoadScene(0);
            Until(() => Shown("LoginUiew(Clone)/login"), "the login screen");
        }

        /// Starts the program, logs in as a new guest, sets the nickname and waits for the lobby.
        public void EnterLobby(string nickName)
        {
            Start();
            Until(() => Shown("NickNameUiew(Clone)/nameInput"), "the nickname screen");
            Type("NickNameUiew(Clone)/nameInput", nickName);
            Until(() => Text("NickNameUiew(Clone)/hintText/hint") == "可以使用的昵称", "the check");
            Click("NickNameUiew(Clone)/confirmButton");
            Until(() => Text("LobbyUiew(Clone)/nickName") == nickName, "the lobby");
        }

        /// Runs frames at the player's 60 per second until the condition holds (at most that many seconds).
        public void Until(Func<bool> condition, string what, int seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            for (long frame = 1; !condition(); frame++)
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Host.Frame();
                long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
        }

        /// The active object at that path (or whose path ends with it), null if there is none.
        public static GameObject Find(string path)
            => UnityEngine.Object.FindObjectsOfType<GameObject>().SingleOrDefault(go => Path(go) == path || Path(go).EndsWith("/" + path));

        static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

        public static bool Shown(string path) => Find(path) != null;

        /// The text shown at that path, null if it is not shown.
        public static string Text(string path) => Find(path)?.GetComponent<Text>().text;

        /// The text in the input field at that path.
        public static string Input(string path) => Find(path).GetComponent<InputField>().text;

        /// Whether some shown label says that.
        public static bool Says(string text)
            => UnityEngine.Object.FindObjectsOfType<Text>().Any(label => label.isActiveAndEnabled && label.text == text);

        public static bool Interactable(string path) => Find(path).GetComponent<Selectable>().IsInteractable();

        public void Click(string path) => Do("click " + path, path);

        public void Type(string path, string text) => Do("type " + path + " " + text, path);

        /// Drags the object at that path to a screen point ("x y"), or lets it go ("up").
        public void Drag(string path, string to) => Do("drag " + path + " " + to, path);

        TextWriter console, printed;
        readonly StringWriter log = new StringWriter();

        /// Keeps from now on what the program and the server print, until Dispose.
        public void Listen()
        {
            console = System.Console.Out;
            printed = TextWriter.Synchronized(log);
            System.Console.SetOut(printed);
        }

        /// How many lines printed since Listen hold that text.
        public int Printed(string text)
        {
            lock (printed) return log.ToString().Split('\n').Count(line => line.Contains(text));
        }

        string typed;

        /// Runs the line in the next frame, after a scene load due, as the player hands typed lines to the game.
        void Do(string line, string path)
        {
            Assert.True(Shown(path), path + " is not shown");
            typed = line;
            Until(() => typed == null, line);
        }

        void Typed()
        {
            if (typed != null) UnityPlayer.Commands.Run(typed);
            typed = null;
        }

        /// Sends a request to the master server on a link of the test's own, as another client would, and returns
        /// the reply (what the server pushes meanwhile is kept for Pushed).
        public T Ask<T>(EMsgType opCode, IMessage request, MessageParser<T> parser) where T : IMessage<T>
        {
            wire ??= new TcpClient("127.0.0.1", server.Port);
            var frame = MsgPacker.PackData((short)opCode, request.ToByteArray());
            wire.GetStream().Write(frame, 0, frame.Length);
            return parser.ParseFrom(Next(opCode));
        }

        /// A new guest logged in on the test's own link, as another client would, with that nickname unless null.
        public LoginRes Guest(string nickName)
        {
            var login = Ask(EMsgType.MsgLogin, new LoginReq { LoginType = LoginReq.Types.ELoginType.Guest }, LoginRes.Parser);
            if (nickName != null)
                Ask(EMsgType.MsgSetNickName, new SetNickNameReq { NickName = nickName }, SetNickNameRes.Parser);
            return login;
        }

        readonly System.Collections.Generic.List<(EMsgType, byte[])> pushed = new System.Collections.Generic.List<(EMsgType, byte[])>();

        /// The next message of that opcode that the server pushed to the test's link (waiting up to 5 s for it).
        public T Pushed<T>(EMsgType opCode, MessageParser<T> parser) where T : IMessage<T>
        {
            wire.ReceiveTimeout = 5000;
            return parser.ParseFrom(Next(opCode));
        }

        /// Whether the server pushed a message of that opcode to the test's link (waiting a little for one).
        public bool WasPushed(EMsgType opCode)
        {
            wire.ReceiveTimeout = 300;
            try { Next(opCode, peek: true); return true; }
            catch (IOException) { return false; }
        }

        byte[] Next(EMsgType opCode, bool peek = false)
        {
            for (int i = 0; ; i++)
            {
                if (i < pushed.Count)
                {
                    if (pushed[i].Item1 != opCode) continue;
                    var body = pushed[i].Item2;
                    if (!peek) pushed.RemoveAt(i);
                    return body;
                }
                var stream = wire.GetStream();
                var header = new byte[6];
                stream.ReadExactly(header);
                var data = new byte[BinaryPrimitives.ReadInt32LittleEndian(header) - 2];
                stream.ReadExactly(data);
                pushed.Add(((EMsgType)BinaryPrimitives.ReadInt16LittleEndian(header.AsSpan(4)), data));
                i--;
            }
        }

        public void Dispose()
        {
            Host.onFrame -= Typed;
            wire?.Close();
            var controller = UnityEngine.Object.FindObjectOfType<GameController>();
            MasterClient.instance.StopClient();
            server.Stop();
            // The closed link's callback queues its disconnect on this test's dispatcher, and its reboot ends the
            // controller: it runs here, with this test's objects, and not in the next test.
            for (var clock = Stopwatch.StartNew(); controller && clock.ElapsedMilliseconds < 3000; Thread.Sleep(10)) Host.Frame();
            Host.Reset();
            if (console != null) System.Console.SetOut(console);
            Directory.Delete(prefs, true);
        }
    }
}
