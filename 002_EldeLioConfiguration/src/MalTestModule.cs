/*
 * Counts how often the lifecycle hooks run on this node. InitAfterUserCreate, InitAfterLoad and
 * CleanupBeforeUserDelete each add one to their own counter, which is read through a public
 * property. None of the overrides calls the base implementation or the child helpers, so the
 * counters are the only state they change.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    public class MalTestModule : LoggerObject
    {
        /// <summary>
        /// Each counter starts at zero for every new instance and is never reset. The private
        /// setters let only this class change the counts.
        /// </summary>
        private int countInitAfterUserCreate;
        private int countInitAfterLoad;
        private int countCleanupBeforeUserDelete;

        public int CountInitAfterUserCreate
        {
            get { return this.countInitAfterUserCreate; }

            private set { this.countInitAfterUserCreate = value; }
        }

        public int CountInitAfterLoad
        {
            get { return this.countInitAfterLoad; }

            private set { this.countInitAfterLoad = value; }
        }

        public int CountCleanupBeforeUserDelete
        {
            get { return this.countCleanupBeforeUserDelete; }

            private set { this.countCleanupBeforeUserDelete = value; }
        }

        public override void InitAfterUserCreate()
        {
            this.CountInitAfterUserCreate += 1;
        }

        public override void InitAfterLoad()
        {
            this.CountInitAfterLoad += 1;
        }

        public override void CleanupBeforeUserDelete()
        {
            this.CountCleanupBeforeUserDelete += 1;
        }
    }
}
