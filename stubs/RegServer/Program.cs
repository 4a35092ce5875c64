// Stand-in for the registration server that RegPAM calls. The real server hands out serial
// numbers and can't be had; this one always refuses. It listens on 127.0.0.1 on the port given as
// its first argument and is reached as the HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the host
// names in RegPAM stay as they are. RegPAM's https requests come as CONNECT; this server then speaks
// TLS itself with the certificate in the PFX file given as second argument (empty password), which
// RegPAM must trust. It prints each request's path and query on its own line, answers getIp.php
// with the caller's address and registerByClient.php with the refusal "0".
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace RegServer
{
	public class Program
	{
		static void Main(string[] args)
		{
			X509Certificate2 certificate = new X509Certificate2(args[1], "");
			TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[0]));
			listener.Start();
			Console.WriteLine("Lauscht auf 127.0.0.1:" + args[0]);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					try
					{
						answer(client, certificate);
					}
					catch (Exception e)
					{
						Console.WriteLine("Fehler: " + e.Message);
					}
				}
			}
		}

		static void answer(TcpClient client, X509Certificate2 certificate)
		{
			Stream stream = client.GetStream();
			string requestLine = readHead(stream);
			if (requestLine == null) return;
			// "CONNECT host:443": the tunnel is granted, then the request comes within TLS.
			if (requestLine.StartsWith("CONNECT "))
			{
				byte[] granted = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
				stream.Write(granted, 0, granted.Length);
				SslStream tls = new SslStream(stream);
				tls.AuthenticateAsServer(certificate);
				stream = tls;
				requestLine = readHead(stream);
				if (requestLine == null) return;
			}

			// Within the tunnel the target is the path: "GET /path?query HTTP/1.1".
			string target = requestLine.Split(' ')[1];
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
			stream.Flush();
		}

		/// <summary>Reads a request head and returns its first line; a GET has no body.</summary>
		static string readHead(Stream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string requestLine = reader.ReadLine();
			// The rest of the head ends with an empty line.
			string line;
			while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
			return requestLine;
		}
	}
}
