/*
 * Five stages numbered 0 to 4: Begin, Load, Edit, Save, End.
 */
namespace Devart.Common.Design
{
	internal enum DesignStage
	{
		Begin = 0,
		Load = 1,
		Edit = 2,
		Save = 3,
		End = 4
	}
}
