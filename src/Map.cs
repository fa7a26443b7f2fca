/*
 * Chained hash map with insert and lookup but no removal. Entries fill keys, values and links in
 * insertion order, and each bucket holds its chain head as index plus one. When the arrays fill,
 * capacity doubles and every chain is rebuilt from the stored hash codes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 小型哈希表：buckets 存放链表头（下标+1，0 为空），links 串起同一桶的条目
/// </summary>
public class Map<TKey, TValue>
{
    private int[] buckets;
    private Link[] links;
    private TKey[] keys;
    private TValue[] values;
    private int count;
    private IEqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;

    public Map() : this(8)
    {
    }

    public Map(int capacity)
    {
        // A capacity below 1 becomes 1, so doubling in Resize always grows it (1, 2, 4...).
        if (capacity < 1)
            capacity = 1;
        buckets = new int[capacity];
        links = new Link[capacity];
        keys = new TKey[capacity];
        values = new TValue[capacity];
    }

    public int Count
    {
        get { return count; }
    }

    public TValue this[TKey key]
    {
        get
        {
            int index = FindIndex(key);
            // Reading a missing key throws, while writing a missing key inserts it.
            if (index < 0)
                throw new KeyNotFoundException(key.ToString());
            return values[index];
        }
        set
        {
            int index = FindIndex(key);
            if (index >= 0)
            {
                values[index] = value;
            }
            else
            {
                Insert(key, value);
            }
        }
    }

    public bool ContainsKey(TKey key)
    {
        return FindIndex(key) >= 0;
    }

    public void Add(TKey key, TValue value)
    {
        if (FindIndex(key) >= 0)
            throw new ArgumentException("An element with the same key already exists: " + key);
        Insert(key, value);
    }

    private int GetHash(TKey key)
    {
        if (key == null)
            throw new ArgumentNullException("key");
        // Masking the sign bit keeps the hash non-negative for the modulo; null keys throw.
        return comparer.GetHashCode(key) & 0x7FFFFFFF;
    }

    private int FindIndex(TKey key)
    {
        int hash = GetHash(key);
        // An empty bucket stores 0, so subtracting 1 gives -1 and the loop ends at once; a chain's
        // last Next is also -1. Example: with capacity 8, hash 13 reads bucket 5.
        int cur = buckets[hash % buckets.Length] - 1;
        while (cur >= 0)
        {
            if (links[cur].HashCode == hash && comparer.Equals(keys[cur], key))
                return cur;
            cur = links[cur].Next;
        }
        return -1;
    }

    private void Insert(TKey key, TValue value)
    {
        if (count == keys.Length)
        {
            Resize(keys.Length * 2);
        }
        int hash = GetHash(key);
        int bucket = hash % buckets.Length;
        int index = count;
        links[index].HashCode = hash;
        // The new entry is pushed at the head of its chain.
        links[index].Next = buckets[bucket] - 1;
        keys[index] = key;
        values[index] = value;
        buckets[bucket] = index + 1;
        count++;
    }

    private void Resize(int size)
    {
        int[] newBuckets = new int[size];
        Link[] newLinks = new Link[size];
        Array.Copy(links, newLinks, count);
        Array.Resize(ref keys, size);
        Array.Resize(ref values, size);
        for (int i = 0; i < count; i++)
        {
            // Entries keep their indexes, and only buckets and Next links are recomputed for the
            // new size. For example, hash 13 moves from bucket 5 of 8 to bucket 13 of 16.
            int bucket = newLinks[i].HashCode % size;
            newLinks[i].Next = newBuckets[bucket] - 1;
            newBuckets[bucket] = i + 1;
        }
        buckets = newBuckets;
        links = newLinks;
    }
}
