/*
 * Holds fifteen unsigned constants in one static class. Slot1 to Slot9 run from 0x0100 to 0x0900
 * in steps of 0x0100, and Slot10 to Slot15 run from 0x1000 to 0x1500 in the same steps.
 */
namespace Devart.Common.Addin
{
  internal static class Labels
  {
    public const uint Slot1 = 0x0100;
    public const uint Slot2 = 0x0200;
    public const uint Slot3 = 0x0300;
    public const uint Slot4 = 0x0400;

    public const uint Slot5 = 0x0500;
    public const uint Slot6 = 0x0600;
    public const uint Slot7 = 0x0700;
    public const uint Slot8 = 0x0800;
    public const uint Slot9 = 0x0900;

    /// <summary>
    /// Slot10 starts at 0x1000, so no constant here lies between 0x0900 and 0x1000.
    /// </summary>
    public const uint Slot10 = 0x1000;
    public const uint Slot11 = 0x1100;
    public const uint Slot12 = 0x1200;
    public const uint Slot13 = 0x1300;
    public const uint Slot14 = 0x1400;
    public const uint Slot15 = 0x1500;
  }
}
