// Stand-in for the Unity engine: WWW, a GET of an http(s) or file URL running in the background.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine;

/// <summary>Yielded from a coroutine, it runs as a nested routine that waits until isDone.</summary>
public class WWW : IEnumerator
{
    static readonly HttpClient client = new HttpClient();
    volatile bool done;
    volatile float _progress;
    public string url { get; }
    public string text { get; private set; } = "";
    /// <summary>null on success; the message or the HTTP status on failure.</summary>
    public string error { get; private set; }
    public bool isDone => done;
    public float progress => done ? 1f : _progress;
    public object Current => null;
    public bool MoveNext() => !done;
    public void Reset() { }

    public WWW(string url)
    {
        this.url = url;
        Task.Run(Get);
    }

    async Task Get()
    {
        try
        {
            Uri uri = new Uri(url);
            if (uri.IsFile)
            {
                text = await File.ReadAllTextAsync(uri.LocalPath);
            }
            else
            {
                using HttpResponseMessage r = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
                _progress = 0.5f;
                text = await r.Content.ReadAsStringAsync();
                if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        done = true;
    }
}
