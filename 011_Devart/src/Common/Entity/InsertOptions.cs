/*
 * Holds insert settings in private fields behind get and set pairs, with defaults set by the
 * constructor: disabled, nulls skipped, InsertNull behaviour and a new BatchUpdateOptions object.
 * The extra options have only a private setter, so that object is fixed once the constructor runs,
 * and callers change it in place through GetExtraOptions.
 */
namespace Devart.Common.Entity
{
  internal class InsertOptions : InsertOptionsBase
  {
    private BatchUpdateOptions extraOptions;
    private InsertNullBehaviour insertNullBehavior;
    private bool isEnabled;
    private bool skipNulls;

    public InsertOptions()
    {
      // Assigned only here, because SetExtraOptions is private.
      this.SetExtraOptions(new BatchUpdateOptions());
      this.SetIsEnabled(false);
      // Skipping nulls and the null behaviour below are stored separately, so nulls are skipped by
      // default even though the behaviour defaults to InsertNull.
      this.SetSkipNulls(true);
      this.SetInsertNullBehavior(InsertNullBehaviour.InsertNull);
    }

    public BatchUpdateOptions GetExtraOptions()
    {
      return this.extraOptions;
    }

    private void SetExtraOptions(BatchUpdateOptions value)
    {
      this.extraOptions = value;
    }

    public InsertNullBehaviour GetInsertNullBehavior()
    {
      return this.insertNullBehavior;
    }

    public void SetInsertNullBehavior(InsertNullBehaviour value)
    {
      this.insertNullBehavior = value;
    }

    public bool GetIsEnabled()
    {
      return this.isEnabled;
    }

    public void SetIsEnabled(bool value)
    {
      this.isEnabled = value;
    }

    public bool GetSkipNulls()
    {
      return this.skipNulls;
    }

    public void SetSkipNulls(bool value)
    {
      this.skipNulls = value;
    }
  }
}
