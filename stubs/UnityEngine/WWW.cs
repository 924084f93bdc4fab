// Part of the stand-in for the Unity engine: WWW (real HTTP through HttpClient, file:// from disk) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(40) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        byte[] m_bytes = new byte[0];
        string m_error;
        volatile bool m_done;

        public WWW(string url) { Begin(url, null); }

        public WWW(string url, WWWForm form) { Begin(url, form); }

        public bool isDone => m_done;
        public byte[] bytes => m_bytes;
        public string error => m_error;

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public void Dispose()
        {
            if (!m_done) cancel.Cancel();
        }

        // A file:// address is read at once (the frames run faster than real time, so a read on
        // another thread could still be pending when the next command acts); HTTP runs on a thread.
        void Begin(string url, WWWForm form)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { ReadFile(url); }
                catch (Exception e) { m_error = e.Message; }
                m_done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    await Fetch(url, form);
                }
                catch (OperationCanceledException)
                {
                    m_error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    m_error = "Cannot connect to destination host: " + e.Message;
                }
                catch (Exception e)
                {
                    m_error = e.Message;
                }
                finally
                {
                    m_done = true;
                }
            });
        }

        void ReadFile(string url)
        {
            string path = new Uri(url).LocalPath;
            if (!File.Exists(path)) m_error = "Couldn't open file " + path;
            else m_bytes = File.ReadAllBytes(path);
        }

        async Task Fetch(string url, WWWForm form)
        {
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null)
            {
                ByteArrayContent body = new ByteArrayContent(form.data);
                body.Headers.ContentType = MediaTypeHeaderValue.Parse(form.contentType);
                request.Content = body;
            }
            using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
            {
                m_bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                int status = (int)response.StatusCode;
                if (status >= 400) m_error = status + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
            }
        }

        // Sets the texture's size from the PNG or JPEG header (pixels are not decoded). Data that is
        // neither gives Unity's 8x8 "?" image.
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture == null) return;
            int w, h;
            if (!ImageSize(m_bytes, out w, out h)) { w = 8; h = 8; }
            texture.width = w;
            texture.height = h;
        }

        static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
                && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 3 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                byte marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { i += 2; continue; }
                if (marker == 0xDA || marker == 0xD9) return false; // scan or end before any frame header
                int length = (b[i + 2] << 8) | b[i + 3];
                if ((marker == 0xC0 || marker == 0xC1 || marker == 0xC2) && i + 8 < b.Length)
                {
                    height = (b[i + 5] << 8) | b[i + 6];
                    width = (b[i + 7] << 8) | b[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    // Builds a multipart/form-data body, as Unity's WWWForm does for a form with binary data.
    public sealed class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields =
            new List<(string, byte[], string, string)>();
        readonly string boundary;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            System.Random r = new System.Random();
            char[] b = new char[40];
            for (int i = 0; i < b.Length; i++) b[i] = chars[r.Next(chars.Length)];
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value) =>
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) =>
            fields.Add((fieldName, contents ?? new byte[0], "file.dat", "application/octet-stream"));

        internal string contentType => "multipart/form-data; boundary=" + boundary;

        internal byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                void Write(string t) { byte[] a = Encoding.UTF8.GetBytes(t); s.Write(a, 0, a.Length); }
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\n");
                    Write("Content-Type: " + f.mime + "\r\n");
                    Write("Content-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.fileName != null) Write("; filename=\"" + f.fileName + "\"");
                    Write("\r\n\r\n");
                    s.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return s.ToArray();
            }
        }
    }
}
