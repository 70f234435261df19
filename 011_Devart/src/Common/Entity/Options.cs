namespace Devart.Common.Entity
{
    /// <summary>
    /// Option groups each creator reads; every group is created here and its reference cannot be
    /// replaced from outside.
    /// </summary>
    internal class DatabaseCreatorOptions
    {
        internal DatabaseCreatorOptions()
        {
            this.DeleteOptions = new DeleteBehaviourOptions();
            this.SequenceOptions = new TextValue();
            this.IgnoreOptions = new IgnoreOptions();
            this.TypeOptions = new ColumnOptions();
        }

        public DeleteBehaviourOptions DeleteOptions { get; private set; }

        public TextValue SequenceOptions { get; private set; }

        public IgnoreOptions IgnoreOptions { get; private set; }

        public ColumnOptions TypeOptions { get; private set; }
    }

    internal class DeleteBehaviourOptions
    {
        internal DeleteBehaviourOptions()
        {
            // By default a drop removes only the model's own tables, foreign keys and sequences,
            // not whole schemas or the database.
            this.DeleteBehaviour = DeleteDatabaseBehaviour.ModelObjectsOnly;
        }

        public DeleteDatabaseBehaviour DeleteBehaviour { get; set; }
    }
}
