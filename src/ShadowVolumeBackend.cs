/// <summary>
/// How shadow volumes are drawn: through the stencil buffer (with or without two-sided stencil)
/// or through the alpha channel (with or without blend operations).
/// </summary>
public enum ShadowVolumeBackend
{
	StencilBuffer,
	StencilBufferNoTwoSided,
	AlphaChannel,
	AlphaChannelNoBlendOp,
}
