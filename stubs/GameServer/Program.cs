// Stand-in for the game's server (the PHP endpoints under /php/ that the scripts post to): a plain
// HTTP program on 127.0.0.1, port from GAME_SERVER_PORT (default 5080).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class GameServer
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Func<Dictionary<string, string>, string>> endpoints = new Dictionary<string, Func<Dictionary<string, string>, string>>();

    public GameServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        var store = new Endpoints();
        endpoints["LoginSync"] = store.LoginSync;
        endpoints["Register"] = store.Register;
        endpoints["UploadData"] = store.UploadData;
        endpoints["LoadAvatar"] = store.LoadAvatar;
        endpoints["CustomAvatar"] = store.CustomAvatar;
        endpoints["UploadBinary"] = store.UploadBinary;
        endpoints["LoadInfo"] = store.LoadInfo;
        endpoints["UpdateDataNew"] = store.UpdateDataNew;
        endpoints["SelectRank"] = store.SelectRank;
        endpoints["SelectTop"] = store.SelectTop;
        endpoints["CheckCountry"] = store.CheckCountry;
        endpoints["GetNotification"] = store.GetNotification;
        endpoints["relay"] = new Relay().Handle;
    }

    public static void Main()
    {
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
        {
            port = 5080;
        }
        var server = new GameServer(port);
        server.Start();
        Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string answer = null;
            Func<Dictionary<string, string>, string> endpoint;
            if (endpoints.TryGetValue(Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath), out endpoint))
            {
                lock (endpoints)
                {
                    answer = endpoint(Form.Read(context.Request));
                }
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            byte[] body = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
