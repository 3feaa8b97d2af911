/*
 * Connector node whose creation runs base initialization and then child initialization, while
 * deletion runs only child cleanup.
 */
using System.Diagnostics.CodeAnalysis;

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
