using System;

[Serializable]
public abstract class GameModel : StageModel
{
  /// <summary>サーバー側と合わせるためための値</summary>
  /// <remarks>
  /// クライアント側で決定した値
  /// 
  /// ゲームバランスは、チート対策としてサーバー側でできるだけ持つ方針。
  /// （例 : ターン数、属性、スキル、ヘイト値など）
  /// 
  /// ここでいうhash値は、バトルのシード値のようなもの。
  /// この値は改変できても解析できても良い余地のあるところにのみ使用する。
  /// </remarks>
  public string hash;
}
