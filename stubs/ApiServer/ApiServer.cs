// Stand-in for the product's web API, the server that ServerClient (Common.Client) calls, which cannot be
// had here. A plain HttpListener on 127.0.0.1 and a free port that keeps its own state and does the work
// of each path ServerClient calls (the paths and headers of Common.Client's Blackbox table): it registers
// machines and answers their checks, holds users and devices and deletes devices (user and administration
// routes), records achievements and statuses, serves image and installer files from its folder, answers
// the caller's address and the time of its own clock, answers a login with the user it holds for that
// name, and checks a request's signature headers with the key it holds for its signature guid (401 when
// they are wrong or missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SupremoCS.Common;

namespace Stubs
{
    public sealed class ApiServer : IDisposable
    {
        private const string SignatureHeader = "X-Signature";
        private const string SignatureGuidHeader = "X-Signature-Guid";
        private const string SignatureExpirationHeader = "X-Signature-Timestamp";
        private const string SignatureSeparator = " ";

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Dictionary<Guid, string> machineOfSignature = new Dictionary<Guid, string>();

        public ApiServer(string folder)
        {
            Folder = folder;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public string Url { get; }

        public string Folder { get; }

        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

        public Dictionary<Guid, string> SignatureKeys { get; } = new Dictionary<Guid, string>();

        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);

        public List<(UserComputer Device, DateTime LastSeen)> Devices { get; } = new List<(UserComputer, DateTime)>();

        /// <summary>Registered machines: machine id to the id the registration answered.</summary>
        public Dictionary<string, Guid> Machines { get; } = new Dictionary<string, Guid>();

        /// <summary>Devices deleted: their id and whether the administration route deleted them.</summary>
        public List<(int Id, bool Administration)> DeletedDevices { get; } = new List<(int, bool)>();

        public List<int> Achievements { get; } = new List<int>();

        public List<(string Message, bool Value)> Statuses { get; } = new List<(string, bool)>();

        /// <summary>Every request handled, as "METHOD /path" and its status code.</summary>
        public List<string> Requests { get; } = new List<string>();

        /// <summary>Runs the server, empty, on the folder given (default: the current one) until Enter is pressed.</summary>
        public static void Main(string[] args)
        {
            using (var server = new ApiServer(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory()))
            {
                Console.WriteLine("API stand-in listening on " + server.Url + " (Enter stops it)");
                Console.ReadLine();
            }
        }

        public void Dispose() => listener.Close();

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status;
            byte[] answer;
            lock (sync)
            {
                try
                {
                    (status, answer) = Answer(request, body);
                }
                catch (Exception)
                {
                    (status, answer) = Status(400);
                }

                Requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath + " " + status);
            }

            try
            {
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        private (int, byte[]) Answer(HttpListenerRequest request, string body)
        {
            if (!IsSignatureValid(request, body, out Guid signatureGuid))
            {
                return Status(401);
            }

            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string method = request.HttpMethod;
            Match m;

            bool Route(string verb, string pattern)
            {
                m = Regex.Match(path, "^" + pattern + "$");
                return verb == method && m.Success;
            }

            if (Route("GET", "/api/ping"))
            {
                return Status(200);
            }

            if (Route("POST", "/api/machines"))
            {
                string machineId = JObject.Parse(body).Value<string>("MachineId");
                if (string.IsNullOrEmpty(machineId))
                {
                    return Status(400);
                }

                if (!Machines.TryGetValue(machineId, out Guid id))
                {
                    id = Guid.NewGuid();
                    Machines[machineId] = id;
                }

                if (signatureGuid != Guid.Empty)
                {
                    machineOfSignature[signatureGuid] = machineId;
                }

                return Text(id.ToString());
            }

            if (Route("GET", "/api/machines/(.+)/check"))
            {
                return Status(Machines.ContainsKey(m.Groups[1].Value) ? 200 : 404);
            }

            if (Route("DELETE", "/api/machine"))
            {
                if (signatureGuid == Guid.Empty)
                {
                    return Status(401);
                }

                return Status(machineOfSignature.Remove(signatureGuid, out string machineId) && Machines.Remove(machineId) ? 200 : 404);
            }

            if (Route("GET", "/api/status"))
            {
                if (!bool.TryParse(request.QueryString["value"], out bool value))
                {
                    return Status(400);
                }

                Statuses.Add((request.QueryString["message"], value));
                return Status(200);
            }

            bool administration = Route("DELETE", "/api/admin/devices/([0-9]+)");
            if (administration || Route("DELETE", "/api/devices/([0-9]+)"))
            {
                int id = int.Parse(m.Groups[1].Value);
                if (Devices.RemoveAll(d => d.Device.UserComputerId == id) == 0)
                {
                    return Status(404);
                }

                DeletedDevices.Add((id, administration));
                return Status(200);
            }

            if (Route("GET", "/api/achievements/([0-9]+)"))
            {
                Achievements.Add(int.Parse(m.Groups[1].Value));
                return Status(200);
            }

            if (Route("GET", "/api/devices"))
            {
                long from = long.TryParse(request.QueryString["from"], out long f) ? f : DateTime.MinValue.Ticks;
                long to = long.TryParse(request.QueryString["to"], out long t) ? t : DateTime.MaxValue.Ticks;
                return Text(JsonConvert.SerializeObject(Devices.Where(d => d.LastSeen.Ticks >= from && d.LastSeen.Ticks <= to).Select(d => d.Device)));
            }

            if (Route("GET", "/api/images/(.+)"))
            {
                return File("images", m.Groups[1].Value);
            }

            if (Route("GET", "/api/download/(.+)"))
            {
                string version = request.QueryString["version"];
                return File("installers", m.Groups[1].Value + (string.IsNullOrEmpty(version) ? string.Empty : "-" + version));
            }

            if (Route("GET", "/api/address"))
            {
                return Text(request.RemoteEndPoint.Address.ToString());
            }

            if (Route("GET", "/api/time"))
            {
                return Text(Clock().ToString("o"));
            }

            if (Route("POST", "/api/login"))
            {
                string[] arguments = JsonConvert.DeserializeObject<string[]>(body);
                return arguments.Length == 2 && Users.TryGetValue(arguments[1], out User user) ? Text(JsonConvert.SerializeObject(user)) : Status(404);
            }

            return Status(404);
        }

        /// <summary>
        /// A request that names a signature guid must carry the HMAC-SHA256 (base 64) of its method, url, body,
        /// signature guid and expiration made with the key held for that guid; a request without one is unsigned.
        /// </summary>
        private bool IsSignatureValid(HttpListenerRequest request, string body, out Guid signatureGuid)
        {
            signatureGuid = Guid.Empty;
            string guid = request.Headers[SignatureGuidHeader];
            if (guid == null)
            {
                return true;
            }

            if (!Guid.TryParse(guid, out signatureGuid) || !SignatureKeys.TryGetValue(signatureGuid, out string key))
            {
                return false;
            }

            string url = Uri.UnescapeDataString(Url + request.RawUrl);
            string signed = request.HttpMethod + SignatureSeparator + url + body + signatureGuid + request.Headers[SignatureExpirationHeader];
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))) == request.Headers[SignatureHeader];
            }
        }

        private (int, byte[]) File(string directory, string name)
        {
            string file = Path.Combine(Folder, directory, Path.GetFileName(name));
            return System.IO.File.Exists(file) ? (200, System.IO.File.ReadAllBytes(file)) : Status(404);
        }

        private static (int, byte[]) Text(string text) => (200, Encoding.UTF8.GetBytes(text));

        private static (int, byte[]) Status(int status) => (status, Array.Empty<byte>());
    }
}
