using System.Diagnostics.CodeAnalysis;
using EldeLio.Configuration.Helpers;

namespace EldeLio {
    public class ConnectorCustom : LoggerObject {
        public override void InitAfterUserCreate() {
            base.InitAfterUserCreate();
            InitAfterUserCreateForChildren();
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete() {
            CleanupBeforeUserDeleteForChildren();
        }

    }
}
