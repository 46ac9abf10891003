/*
 * Root object written to the path file, wrapping the whole list of recorded paths.
 */
using System;
using System.Collections.Generic;

namespace Brirario
{
 [Serializable]
 class BrirarioPathData
 {
  public List<BrirarioPath> brirarioPaths;
 }
}
