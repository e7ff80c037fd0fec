using Android.Graphics;

namespace LanlaZa.Mobile.Droid.Shared.Storage;

/// <summary>
/// Keeps decoded bitmaps in memory up to a total size; adding past it drops the least recently used
/// ones first.
/// </summary>
public class LruCacheHandler
{
    private readonly object _lock = new();
    private readonly LinkedList<(string Key, Bitmap Bitmap)> _order = new();
    private readonly Dictionary<string, LinkedListNode<(string Key, Bitmap Bitmap)>> _entries = new();
    private int _maxBytes;
    private int _size;

    public LruCacheHandler(int maxSizeKb)
    {
        _maxBytes = maxSizeKb * 1024;
    }

    /// <summary>
    /// Starts over with a new size in bytes; what was kept is dropped.
    /// </summary>
    public void Setup(int maxBytes)
    {
        lock (_lock)
        {
            _maxBytes = maxBytes;
            _order.Clear();
            _entries.Clear();
            _size = 0;
        }
    }

    public Bitmap? Get(string key)
    {
        lock (_lock)
        {
            if (!_entries.TryGetValue(key, out var node))
                return null;

            _order.Remove(node);
            _order.AddFirst(node);
            return node.Value.Bitmap;
        }
    }

    public void Put(string key, Bitmap bitmap)
    {
        lock (_lock)
        {
            if (_entries.TryGetValue(key, out var old))
            {
                _size -= old.Value.Bitmap.ByteCount;
                _order.Remove(old);
            }

            _entries[key] = _order.AddFirst((key, bitmap));
            _size += bitmap.ByteCount;

            while (_size > _maxBytes && _order.Count > 1)
            {
                var last = _order.Last!;
                _order.RemoveLast();
                _entries.Remove(last.Value.Key);
                _size -= last.Value.Bitmap.ByteCount;
            }
        }
    }
}
