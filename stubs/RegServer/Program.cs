// Stand-in for the registration server that RegPAM calls. The real server hands out serial
// numbers and can't be had; this one always refuses. It listens on 127.0.0.1 on the port given as
// its argument and is reached as the HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the host
// names in RegPAM stay as they are. It prints each request's path and query on its own line,
// answers getIp.php with the caller's address and registerByClient.php with the refusal "0".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RegServer
{
	public class Program
	{
		static void Main(string[] args)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[0]));
			listener.Start();
			Console.WriteLine("Lauscht auf 127.0.0.1:" + args[0]);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					answer(client);
				}
			}
		}

		static void answer(TcpClient client)
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string requestLine = reader.ReadLine();
			if (requestLine == null) return;
			// The rest of the request head ends with an empty line; a GET has no body.
			string line;
			while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }

			// Through a proxy the target is a whole URL: "GET http://host/path?query HTTP/1.1".
			string target = requestLine.Split(' ')[1];
			if (target.StartsWith("http://")) target = target.Substring(target.IndexOf('/', 7));
			Console.WriteLine(target);

			string path = target.Split('?')[0];
			string status = "200 OK";
			string body;
			if (path.EndsWith("/getIp.php")) body = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
			else if (path.EndsWith("/registerByClient.php")) body = "0";
			else
			{
				status = "404 Not Found";
				body = "";
			}
			byte[] content = Encoding.UTF8.GetBytes(body);
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: "
				+ content.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(content, 0, content.Length);
		}
	}
}
