/*
 * Root object of the game save file: the movement deadzone plus per-level records.
 */
using System;

namespace Brirario
{
 [Serializable]
 class SaveData
 {
  public float movementDeadzone;
  public LevelData[] levelDatas;
 }
}
