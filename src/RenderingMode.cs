//材质渲染模式
public enum RenderingMode
{
    /// <summary>
    /// Implicit values follow declaration order: Opaque is 0, Transparent 3.
    /// </summary>
    Opaque,
    Cutout,
    Fade,
    Transparent,
}
