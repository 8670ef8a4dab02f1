/*
 * Plays the wave-clear movie once. Play loads the SWF and then calls PlayCore, which adds a
 * non-looping root clip to the stage, shows the quest overlay at frame 10 and calls Finish at
 * frame 33.
 */
using UnityEngine;

public class SWFWaveClear : SWFBase {
    public void Play(Quest quest) {
        LoadMovieClips (
            new[] { "uniSWF/SWF/waveClear.swf" },
            () => {
                PlayCore (quest);
            }
        );
    }

    public void PlayCore(Quest quest) {
        root = new pumpkin.display.MovieClip("uniSWF/SWF/waveClear.swf:root");
        root.looping = false;
        canvas.stage.addChild (root);
        root.addFrameScript(10, (e) => {
            // Swapping in an empty frame script makes the callback run only once, even if frame 10
            // is reached again.
            root.addFrameScript(10, (_e) => {});
            quest.ShowOverlay();
        });
        root.addFrameScript(33, (e) => {
            root.addFrameScript(33, (_e) => {});
            Finish();
        });
    }
}
