// Stand-in for the Bmob SDK and cloud: the BmobUnity component and an in-process cloud with a JSON file store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using cn.bmob.exception;
using cn.bmob.extend;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.tools;

namespace cn.bmob.api
{
    /// <summary>
    /// The SDK's component. The cloud handles a request when it is made; the answer reaches the callback
    /// on a later frame (in call order), and not at all if this component is destroyed by then.
    /// </summary>
    public class BmobUnity : MonoBehaviour
    {
        public void Find<T>(string table, BmobQuery query, BmobCallback<QueryCallbackData<T>> callback) where T : BmobTable
        {
            List<T> results = new List<T>();
            foreach (JsonObject row in BmobCloud.Rows(table))
                if (BmobCloud.Matches(row, query)) results.Add(row.Deserialize<T>(BmobCloud.Json));
            Reply(callback, new QueryCallbackData<T> { results = results }, null, "find " + table + ": " + results.Count + " rows");
        }

        public void Create(string table, BmobTable data, BmobCallback<CreateCallbackData> callback)
        {
            JsonObject row = BmobCloud.Create(table, data);
            CreateCallbackData resp = new CreateCallbackData { objectId = (string)row["objectId"], createdAt = (string)row["createdAt"] };
            Reply(callback, resp, null, "create " + table + " " + resp.objectId);
        }

        /// <summary>Sets the given columns of a row; a <see cref="BmobIncrement"/> value adds to the column.</summary>
        public void Update(string table, string objectId, IDictionary<string, object> values, BmobCallback<UpdateCallbackData> callback)
        {
            string updatedAt = BmobCloud.Update(table, objectId, values);
            BmobException error = updatedAt == null ? new BmobException("object not found for " + table + " " + objectId) : null;
            Reply(callback, error == null ? new UpdateCallbackData { updatedAt = updatedAt } : null, error, "update " + table + " " + objectId);
        }

        /// <summary>Calls a cloud function; this cloud has none.</summary>
        public void Endpoint<T>(string name, BmobCallback<T> callback)
        {
            Reply(callback, default(T), new BmobException("cloud function '" + name + "' doesn't exist"), "endpoint " + name);
        }

        void Reply<R>(BmobCallback<R> callback, R resp, BmobException error, string what)
        {
            BmobDebug.Log(BmobDebug.Level.DEBUG, "request " + what);
            BmobCloud.Enqueue(this, () =>
            {
                BmobDebug.Log(error == null ? BmobDebug.Level.INFO : BmobDebug.Level.ERROR, error == null ? what : what + " failed: " + error.Message);
                callback(resp, error);
            });
        }
    }
}

/// <summary>
/// The cloud behind <see cref="cn.bmob.api.BmobUnity"/>: tables kept in <see cref="StorePath"/>, seeded from
/// <see cref="SeedPath"/> when that file is missing, written on every create and update.
/// </summary>
public static class BmobCloud
{
    static string seedPath, storePath;
    static JsonObject store;
    static readonly List<(int frame, cn.bmob.api.BmobUnity owner, Action answer)> pending = new List<(int, cn.bmob.api.BmobUnity, Action)>();
    internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
    static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string SeedPath
    {
        get { return seedPath ?? Path.Combine(AppContext.BaseDirectory, "bmob-seed.json"); }
        set { seedPath = value; }
    }

    public static string StorePath
    {
        get { return storePath ?? Path.Combine(Engine.DataDir, "bmob-store.json"); }
        set { storePath = value; store = null; }
    }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        Engine.BeforeUpdate += Deliver;
        Engine.Resetting += () =>
        {
            seedPath = storePath = null;
            store = null;
            pending.Clear();
            BmobDebug.Reset();
        };
    }

    internal static void Enqueue(cn.bmob.api.BmobUnity owner, Action answer)
    {
        pending.Add((Time.frameCount, owner, answer));
    }

    // Answers to requests of earlier frames, in call order; those of a destroyed component are dropped,
    // and an exception in a callback is logged as Unity does.
    static void Deliver()
    {
        int due = 0;
        while (due < pending.Count && pending[due].frame != Time.frameCount) due++;
        var answers = pending.GetRange(0, due);
        pending.RemoveRange(0, due);
        foreach (var a in answers)
        {
            if (a.owner == null) continue;
            try { a.answer(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static JsonArray Rows(string table)
    {
        if (store == null) Load();
        if (!(store[table] is JsonArray rows)) store[table] = rows = new JsonArray();
        return rows;
    }

    static void Load()
    {
        bool seeding = !File.Exists(StorePath);
        if (seeding && !File.Exists(SeedPath)) throw new FileNotFoundException("Bmob stand-in: no store and no seed file", SeedPath);
        store = JsonNode.Parse(File.ReadAllText(seeding ? SeedPath : StorePath)).AsObject();
        if (!seeding) return;
        foreach (var table in store)
            foreach (JsonNode row in table.Value.AsArray())
                if (row["objectId"] == null) Stamp(row.AsObject(), true);
        Save();
    }

    static void Save()
    {
        string path = Path.GetFullPath(StorePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, store.ToJsonString(FileJson));
    }

    static string Stamp(JsonObject row, bool created)
    {
        string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        if (created)
        {
            row["objectId"] = Guid.NewGuid().ToString("N").Substring(0, 10);
            row["createdAt"] = now;
        }
        row["updatedAt"] = now;
        return now;
    }

    internal static bool Matches(JsonObject row, BmobQuery query)
    {
        foreach (var c in query.equal)
            if (!JsonNode.DeepEquals(row[c.Key], JsonSerializer.SerializeToNode(c.Value, Json))) return false;
        return true;
    }

    internal static JsonObject Create(string table, BmobTable data)
    {
        JsonObject row = JsonSerializer.SerializeToNode(data, data.GetType(), Json).AsObject();
        Stamp(row, true);
        Rows(table).Add(row);
        Save();
        return row;
    }

    /// <summary>Returns the new updatedAt, or null when the table has no such row.</summary>
    internal static string Update(string table, string objectId, IDictionary<string, object> values)
    {
        foreach (JsonNode node in Rows(table))
        {
            JsonObject row = node.AsObject();
            if ((string)row["objectId"] != objectId) continue;
            foreach (var v in values)
            {
                if (v.Value is BmobIncrement inc)
                {
                    decimal old = row[v.Key] == null ? 0 : decimal.Parse(row[v.Key].ToJsonString(), CultureInfo.InvariantCulture);
                    row[v.Key] = JsonValue.Create(old + inc.amount);
                }
                else row[v.Key] = JsonSerializer.SerializeToNode(v.Value, Json);
            }
            string updatedAt = Stamp(row, false);
            Save();
            return updatedAt;
        }
        return null;
    }
}
