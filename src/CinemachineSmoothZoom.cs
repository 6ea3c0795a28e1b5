/*
 * Smooths orthographic zoom: after the Body stage it moves the lens size only part way from the
 * previous frame's size toward the pipeline's size, and keeps that size per virtual camera.
 */
using UnityEngine;
using Cinemachine;

[ExecuteAlways]
[SaveDuringPlay]
[AddComponentMenu("")] // Hide in menu
[DocumentationSorting(DocumentationSortingAttribute.Level.UserRef)]
public class CinemachineSmoothZoom : CinemachineExtension
{
    [Range(0,1)]
    public float lerpSpeed;

    internal float targetSize;

    private class VcamExtraState
    {
        public float m_previousFrameSize;
    }

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        var extra = GetExtraState<VcamExtraState>(vcam);

        // A negative deltaTime from Cinemachine means no damping this frame, so the stored size
        // snaps to the current lens.
        if(deltaTime < 0)
        {
            extra.m_previousFrameSize = state.Lens.OrthographicSize;
            targetSize = state.Lens.OrthographicSize;
            return;
        }
        
        if (stage == CinemachineCore.Stage.Body)
        {
            // Example: lerpSpeed 0.2, stored 5, pipeline 10 gives 6, which is applied and also
            // stored as next frame's start.
            targetSize = Mathf.Lerp(extra.m_previousFrameSize, state.Lens.OrthographicSize, lerpSpeed);
            LensSettings lens = state.Lens;
            lens.OrthographicSize = extra.m_previousFrameSize = targetSize;
            state.Lens = lens;
        }
    }
}
