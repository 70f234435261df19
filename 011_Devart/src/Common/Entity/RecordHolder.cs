/*
 * Abstract provider object that carries one VersionedRecord, null until SetRecord is called. The
 * action kind passes straight to the base constructor.
 */
namespace Devart.Common.Entity
{
  internal abstract class RecordHolder : ProviderObjectBase
  {
    private VersionedRecord record;

    protected RecordHolder(ActionKind kind)
      : base(kind)
    {
    }

    public VersionedRecord GetRecord()
    {
      return this.record;
    }

    public void SetRecord(VersionedRecord value)
    {
      this.record = value;
    }
  }
}
