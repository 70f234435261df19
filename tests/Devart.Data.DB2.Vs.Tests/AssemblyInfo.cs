/* The tests answer the package's modal dialogs from Application.OpenForms, which all threads
   share: they run one at a time. */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
