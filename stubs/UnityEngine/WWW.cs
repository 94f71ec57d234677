// Stand-in for UnityEngine's WWW and WWWForm (engine not available here): real HTTP through HttpClient, file reads for file:// urls and plain paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWWForm
{
    readonly List<KeyValuePair<string, string>> fields = new();

    public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

    // The url-encoded body: "a=1&b=2".
    public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
}

// A GET (or a POST with a form) runs in the background; a file is read at once. Yield it in a coroutine to wait.
public class WWW : CustomYieldInstruction, IDisposable
{
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    readonly Task task = Task.CompletedTask;
    byte[] result = new byte[0];
    string err;

    public WWW(string url) : this(url, null) { }

    public WWW(string url, WWWForm form)
    {
        this.url = url;
        if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            task = Fetch(url, form);
            return;
        }
        string file = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? "/" + url.Substring(7).TrimStart('/') : url;
        try
        {
            result = File.ReadAllBytes(file);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            err = "Couldn't open file " + file;
        }
    }

    async Task Fetch(string address, WWWForm form)
    {
        try
        {
            ByteArrayContent body = form == null ? null : new ByteArrayContent(form.data);
            body?.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            using HttpResponseMessage resp = form == null ? await client.GetAsync(address) : await client.PostAsync(address, body);
            result = await resp.Content.ReadAsByteArrayAsync();
            if (!resp.IsSuccessStatusCode)
                err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
        }
        catch (Exception e)
        {
            err = e.Message;
        }
    }

    public string url { get; }
    public bool isDone => task.IsCompleted;
    public override bool keepWaiting => !isDone;

    // Null on success, e.g. "404 Not Found" or the failure's message otherwise.
    public string error => isDone ? err : null;
    public byte[] bytes => isDone ? result : new byte[0];
    public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

    public void Dispose() => GC.SuppressFinalize(this);
}
