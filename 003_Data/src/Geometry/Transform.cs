namespace Data.Geometry;

/// <summary>
/// 表示一个三维变换，包括平移、旋转和缩放。
/// </summary>
public class Transform
{
    /// <summary>
    /// 此变换的平移向量
    /// </summary>
    public Vector3d Position { get; set; }

    /// <summary>
    /// 旋转变换的四元数
    /// </summary>
    public Quaternion Rotation { get; set; }

    /// <summary>
    /// 该变换的比例
    /// </summary>
    public float Scale { get; set; }

    /// <summary>
    /// 初始化变换，包括平移、欧拉角旋转和缩放。
    /// </summary>
    /// <param name="x">沿 X 轴的平移。</param>
    /// <param name="y">沿 Y 轴的平移。</param>
    /// <param name="z">沿 Z 轴的平移。</param>
    /// <param name="rX">绕 X 轴旋转的欧拉角（弧度）。</param>
    /// <param name="rY">绕 Y 轴旋转的欧拉角（弧度）。</param>
    /// <param name="rZ">绕 Z 轴旋转的欧拉角（弧度）。</param>
    /// <param name="scale">缩放比例（假设 X、Y、Z 轴均匀缩放）。</param>
    public Transform(float x, float y, float z, float rX, float rY, float rZ, float scale)
    {
        Position = new Vector3d(x, y, z);
        // Builds the rotation from Euler angles given in radians, per the parameter docs.
        Rotation = new Quaternion(rX, rY, rZ);
        Scale = scale;
    }

    /// <summary>
    /// Transform 构造函数。
    /// </summary>
    /// <param name="position">平移的 Vector3d。</param>
    /// <param name="rotation">四元数旋转。</param>
    /// <param name="scale">比例因子（假设统一比例）。</param>
    public Transform(Vector3d position, Quaternion rotation, float scale)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
    }

    /// <summary>
    /// 使用该变换对给定的点进行变换。
    /// 变换顺序：缩放 -> 旋转 -> 平移。
    /// </summary>
    /// <param name="point">要变换的输入点。</param>
    /// <returns>转换后的点。</returns>
    public Vector3d TransformPoint(Vector3d point)
    {
        // 首先按比例缩放
        var scaledPoint = point * Scale;
        // 然后旋转
        var rotatedPoint = Rotation.Rotate(scaledPoint);
        // 然后转换
        var transformedPoint = rotatedPoint + Position;

        return transformedPoint;
    }
}
