using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    public class MalTestModule : LoggerObject
    {
        private int count1;
        private int count2;
        private int count3;

        public int CountInitAfterUserCreate
        {
            get { return this.count1; }

            private set { this.count1 = value; }
        }

        public int CountInitAfterLoad
        {
            get { return this.count2; }

            private set { this.count2 = value; }
        }

        public int CountCleanupBeforeUserDelete
        {
            get { return this.count3; }

            private set { this.count3 = value; }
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
