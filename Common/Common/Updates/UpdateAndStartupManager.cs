// Stand-in for the maker's update server, which can't be had: no update is looked for and no
// network address is contacted. Start() finds no newer version and calls the start callback at once.
using System;

namespace Common.Updates {

    public class UpdateAndStartupManager {

        private readonly Action onStart;

        public UpdateAndStartupManager(string applicationName, string updatesUrl, string exePath, string arg, Action onStart) {
            this.onStart = onStart;
        }

        public void Start() {
            onStart();
        }

    }

}
