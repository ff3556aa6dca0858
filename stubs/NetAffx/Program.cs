// Stand-in for NetAffx, the maker's library-file service, which cannot be had here. It serves a folder
// of library files on 127.0.0.1: GET /files (filters type, array_type, names) lists them as JSON,
// GET /files/<name> gives a file's bytes. Any user is taken; a request without one gets 401.
// Usage: dotnet run --project stubs/NetAffx -- <folder> <port>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace NetAffx
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
			listener.Start();
			Console.WriteLine("NetAffx stand-in serving {0} at http://127.0.0.1:{1}/", args[0], args[1]);
			while (true)
			{
				var context = listener.GetContext();
				try
				{
					Handle(context, args[0]);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private static void Handle(HttpListenerContext context, string folder)
		{
			var request = context.Request;
			var response = context.Response;
			var authorization = request.Headers["Authorization"] ?? "";
			if (!authorization.StartsWith("Basic ") || Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).StartsWith(":"))
			{
				response.StatusCode = 401;
				response.AddHeader("WWW-Authenticate", "Basic realm=\"NetAffx\"");
				return;
			}
			var path = request.Url.AbsolutePath;
			if (path == "/files")
			{
				var type = request.QueryString["type"];
				var arrayType = request.QueryString["array_type"];
				var names = request.QueryString["names"];
				var infos = new DirectoryInfo(folder).GetFiles()
					.Where(f => (type == null || f.Extension == "." + type)
						&& (arrayType == null || f.Name.StartsWith(arrayType + "."))
						&& (names == null || names.Split(',').Contains(f.Name)))
					.Select(f => new
					{
						name = f.Name,
						type = f.Extension.TrimStart('.'),
						array_type = f.Name.Substring(0, f.Name.IndexOf('.')),
						size = f.Length,
						file_checksum = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(f.FullName))).ToLowerInvariant(),
						last_modified = f.LastWriteTimeUtc
					});
				response.ContentType = "application/json";
				response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(infos));
				return;
			}
			var file = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(path)));
			if (path.StartsWith("/files/") && File.Exists(file))
			{
				using (var stream = File.OpenRead(file))
				{
					response.ContentLength64 = stream.Length;
					stream.CopyTo(response.OutputStream);
				}
				return;
			}
			response.StatusCode = 404;
		}
	}
}
