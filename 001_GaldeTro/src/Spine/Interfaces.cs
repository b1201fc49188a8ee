/*
 * Declares the Spine runtime's contracts: one attachment factory per attachment kind, texture load
 * and unload, updatable objects and constraints with an Order, objects that expose a renderer
 * object, and timelines applied to a skeleton.
 */
namespace Spine
{
    public interface AttachmentLoader
    {
        /// <summary>
        /// The region and mesh factories also take a path; the other four take only a skin and a
        /// name.
        /// </summary>
        RegionAttachment NewRegionAttachment(Skin skin, string name, string path);
        MeshAttachment NewMeshAttachment(Skin skin, string name, string path);
        BoundingBoxAttachment NewBoundingBoxAttachment(Skin skin, string name);
        PathAttachment NewPathAttachment(Skin skin, string name);
        PointAttachment NewPointAttachment(Skin skin, string name);
        ClippingAttachment NewClippingAttachment(Skin skin, string name);
    }

    public interface IUpdatable
    {
        void Update();
    }

    public interface IConstraint : IUpdatable
    {
        int Order { get; }
    }

    public interface IHasRendererObject
    {
        object RendererObject { get; }
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction);
        int PropertyId { get; }
    }
}
