/*
 * Keeps a reusable list of listener entries and broadcasts actions to them; each entry holds its
 * target through a weak reference together with an integer kind. Add fills the first slot whose
 * target is gone before it grows the list, and Remove blanks a slot rather than shrinking the
 * list. Notify hands each live entry of the requested kind to the overridable ReleaseItem, then
 * clears the entry when that returns false. Enumeration skips slots that are not alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Common
{
  internal class WeakListenerList : IEnumerable
  {
    /// <summary>
    /// Slots are value-type entries. A blanked slot stays in place, so indexes never shift and Add
    /// can reuse the slot.
    /// </summary>
    private List<WeakEntry> entries;
    /// <summary>
    /// Only KindDisposable changes how ReleaseItem closes an item; items of every other kind are
    /// disposed through IDisposable.
    /// </summary>
    internal const int KindSimple = 1;
    internal const int KindTracked = 2;
    internal const int KindDisposable = 3;

    public WeakListenerList()
    {
      entries = new List<WeakEntry>(100);
    }

    public void Add(object item)
    {
      Add(item, 0);
    }

    public virtual void Add(object item, int kind)
    {
      AddEntry(item, kind);
    }

    protected void AddEntry(object item, int kind)
    {
      for (int i = 0; i < entries.Count; i++)
      {
        if (entries[i].Target == null)
        {
          // A slot whose target was collected or removed is overwritten here, so the list grows
          // only when no such slot exists.
          entries[i] = new WeakEntry(item, kind);
          return;
        }
      }
      entries.Add(new WeakEntry(item, kind));
    }

    public IEnumerator GetEnumerator()
    {
      return new WeakEntryEnumerator(entries);
    }

    public void Notify(int action, int kind, object argument)
    {
      for (int i = 0; i < entries.Count; i++)
      {
        // WeakEntry is a struct, so Notify changes a copy; writing it back keeps the cleared kind
        // and reference.
        WeakEntry entry = entries[i];
        entry.Notify(action, kind, argument, this);
        entries[i] = entry;
      }
    }

    public void Clear()
    {
      entries.Clear();
    }

    public virtual void Remove(object item)
    {
      RemoveEntry(item);
    }

    protected void RemoveEntry(object item)
    {
      for (int i = 0; i < entries.Count; i++)
      {
        WeakEntry entry = entries[i];
        if (item == entry.Target)
        {
          // The default entry has a null reference, so it reads as not alive and Add may reuse the
          // slot. Only the first matching slot is blanked.
          entries[i] = default(WeakEntry);
          return;
        }
      }
    }

    protected virtual bool ReleaseItem(int action, object item, int kind, object argument)
    {
      // A kind 3 item is closed as a DataLoader, and any other kind is cast to IDisposable. The
      // false result makes the entry clear itself, so each matching item is released once per
      // registration.
      if (kind == KindDisposable)
        ((DataLoader)item).Close(false);
      else
        ((IDisposable)item).Dispose();
      return false;
    }

    internal struct WeakEntry
    {
      private int kind;
      private WeakReference reference;

      public WeakEntry(object target, int kind)
      {
        this.kind = kind;
        reference = null;
        Target = target;
      }

      public bool Notify(int action, int kind, object argument, WeakListenerList owner)
      {
        if (!IsAlive)
          return true;

        // A kind of 0 passed in matches entries of every kind; any other value releases only
        // entries registered with that same kind.
        if (kind == 0 || kind == this.kind)
        {
          object target = Target;
          if (target != null && !owner.ReleaseItem(action, target, this.kind, argument))
          {
            this.kind = 0;
            reference = null;
          }
        }
        return false;
      }

      public bool IsAlive
      {
        // This only checks that a reference is held; the target itself is read again and checked
        // for null before release.
        get { return reference != null; }
      }

      public int Kind
      {
        get { return kind; }
        set { kind = value; }
      }

      public object Target
      {
        get { return CommonUtils.GetTarget(reference); }
        set { CommonUtils.SetTarget(ref reference, value); }
      }
    }

    private sealed class WeakEntryEnumerator : IEnumerator
    {
      private int position;
      private readonly List<WeakEntry> entries;

      internal WeakEntryEnumerator(List<WeakEntry> entries)
      {
        this.entries = entries;
        position = -1;
      }

      bool IEnumerator.MoveNext()
      {
        // Resumes after the current position and stops on the next alive slot; Current then reads
        // that slot's Target.
        for (int i = position + 1; i < entries.Count; i++)
        {
          position = i;
          if (entries[i].IsAlive)
            return true;
        }
        return false;
      }

      void IEnumerator.Reset()
      {
        position = -1;
      }

      object IEnumerator.Current
      {
        get { return entries[position].Target; }
      }
    }
  }
}
