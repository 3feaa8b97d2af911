/*
 * Makes a newly created module run the base creation setup and then the same setup on its
 * children.
 */
namespace EldeLio
{
    public class VideoModule : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            this.InitAfterUserCreateForChildren();
        }
    }
}
