/* A rename in a model as the sync service records it: the object, the property and the value the
   property had before the change. */
namespace Devart.EntityDeveloper.Vs
{
	using global::EntityDeveloper;

	internal sealed class RefactoringModelObject
	{
		public RefactoringModelObject(ModelObjectBase modelObject, string propertyName, object value)
		{
			ModelObject = modelObject;
			PropertyName = propertyName;
			Value = value;
		}

		public ModelObjectBase ModelObject { get; private set; }
		public string PropertyName { get; private set; }

		/// <summary>
		/// The value before the change, the one the generated code still carries.
		/// </summary>
		public object Value { get; private set; }
	}
}
