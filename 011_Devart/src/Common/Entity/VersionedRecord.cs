/*
 * Entity with a version number, a depth, a deleted flag, two nullable ids and a name, each behind
 * a get and set pair that applies no checks. Until they are set, the numbers are zero, the flag is
 * false, the ids are null and the name is null. Like the other entities here, outside code builds
 * it through the static Create method because the constructor is protected.
 */
using System;

namespace Devart.Common.Entity
{
  internal class VersionedRecord : EntityBase
  {
    private long version;
    private int depth;
    private bool isDeleted;
    /// <summary>
    /// The nullable ids hold null for no value, which is distinct from an id of zero.
    /// </summary>
    private Nullable<long> parentId;
    private Nullable<long> modifiedId;

    protected VersionedRecord()
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
    public static VersionedRecord Create()
    {
      return new VersionedRecord();
    }

    public long GetVersion()
    {
      return this.version;
    }

    public void SetVersion(long value)
    {
      this.version = value;
    }

    public int GetDepth()
    {
      return this.depth;
    }

    public void SetDepth(int value)
    {
      this.depth = value;
    }

    public bool GetIsDeleted()
    {
      return this.isDeleted;
    }

    public void SetIsDeleted(bool value)
    {
      this.isDeleted = value;
    }

    public Nullable<long> GetParentId()
    {
      return this.parentId;
    }

    public void SetParentId(Nullable<long> value)
    {
      this.parentId = value;
    }

    public Nullable<long> GetModifiedId()
    {
      return this.modifiedId;
    }

    public void SetModifiedId(Nullable<long> value)
    {
      this.modifiedId = value;
    }
  

    private string name;

    /// <summary>
    /// The sequence name: SetName sets it, GetName reads it. Version is the start value, Depth the
    /// increment, IsDeleted the cycle flag, ParentId and ModifiedId the minimum and maximum.
    /// </summary>
    public string GetName()
    {
      return this.name;
    }

    public void SetName(string value)
    {
      this.name = value;
    }
  }
}
