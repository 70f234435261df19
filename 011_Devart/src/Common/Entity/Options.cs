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

        private readonly ForeignKeyOptions foreignKeys = new ForeignKeyOptions();
        private readonly IndexNameOptions indexNames = new IndexNameOptions();

        /// <summary>
        /// The same delete settings under the names the database creator and the configuration
        /// read (GetDeleteOptions(), DatabaseDropping).
        /// </summary>
        public DeleteBehaviourOptions DatabaseDropping
        {
            get { return this.DeleteOptions; }
        }

        internal DeleteBehaviourOptions GetDeleteOptions()
        {
            return this.DeleteOptions;
        }

        /// <summary>
        /// Foreign key settings.
        /// </summary>
        public ForeignKeyOptions GetForeignKey()
        {
            return this.foreignKeys;
        }

        /// <summary>
        /// Index name settings.
        /// </summary>
        internal IndexNameOptions GetIndexNames()
        {
            return this.indexNames;
        }
    }

    /// <summary>
    /// Whether foreign keys are created (Enabled) and whether each gets an index (IndexCreation);
    /// both on by default.
    /// </summary>
    internal class ForeignKeyOptions
    {
        private bool enabled = true;
        private bool indexCreation = true;

        public bool GetEnabled() { return this.enabled; }
        public void SetEnabled(bool value) { this.enabled = value; }
        public bool GetIndexCreation() { return this.indexCreation; }
        public void SetIndexCreation(bool value) { this.indexCreation = value; }
    }

    /// <summary>
    /// Whether index names are written without the schema of their table; off by default.
    /// </summary>
    internal class IndexNameOptions
    {
        public bool WithoutSchema { get; set; }

        internal bool GetWithoutSchema() { return this.WithoutSchema; }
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

        public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
        {
            get { return this.DeleteBehaviour; }
            set { this.DeleteBehaviour = value; }
        }

        internal DeleteDatabaseBehaviour GetDeleteBehaviour() { return this.DeleteBehaviour; }
        internal void SetDeleteBehaviour(DeleteDatabaseBehaviour value) { this.DeleteBehaviour = value; }
    }
}
