/// <summary>
/// Maps a facing direction to sprite flipping and to its opposite: Left is flipped and reverses to
/// Right, Right is unflipped and reverses to Left, and any other value is unflipped and reverses to
/// Right.
/// </summary>
public static class DirectionTypeExtension {

  public static bool IsFlip(this DirectionType t) {
    switch (t) {
      case DirectionType.Left: return true;
      case DirectionType.Right: return false;
      default: return false;
    }
  }

  public static DirectionType Reverse(this DirectionType t) {
    switch (t) {
      case DirectionType.Left: return DirectionType.Right;
      case DirectionType.Right: return DirectionType.Left;
      default: return DirectionType.Right;
    }
  }

}
