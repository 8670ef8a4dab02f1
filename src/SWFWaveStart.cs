/*
 * Plays the wave-start movie and sets two digit sub-clips to the current and last wave numbers.
 * Play loads the SWF and then calls PlayCore, which registers one-shot frame scripts: a sound at
 * frame 5, hiding the quest overlay at frame 13, and Finish plus the isEnd flag at frame 18.
 * WaitForEnd is a coroutine that polls that flag every 0.1 seconds, so a caller can yield on it
 * until the movie reaches frame 18.
 */
using UnityEngine;
using System.Collections;

public class SWFWaveStart : SWFBase {
    public void Play(Quest quest) {
        LoadMovieClips (
            new[] { "uniSWF/SWF/waveStart.swf" },
            () => {
                PlayCore (quest);
            }
        );
    }

    public void PlayCore(Quest quest) {
        // The flag is reset before the clip starts, so WaitForEnd waits again on each replay.
        isEnd = false;
        root = new pumpkin.display.MovieClip("uniSWF/SWF/waveStart.swf:root");
        root.looping = false;
        root.setFrame(1);
        canvas.stage.addChild (root);
        root.addFrameScript(5, (e) => {
            root.addFrameScript(5, (_e) => {});
            Common.instance.audioManager.PlaySE("sound/S-52");
        });
        root.addFrameScript(13, (e) => {
            root.addFrameScript(13, (_e) => {});
            quest.HideOverlay();
        });
        root.addFrameScript(18, (e) => {
            root.addFrameScript(18, (_e) => {});
            Finish();
            isEnd = true;
        });
        // Only the second character of the two-digit string is used, plus one, as the frame. For
        // example, wave 3 gives "03", then '3', then frame 4; wave 12 gives "12", then '2', then
        // frame 3.
        var currentWaveIdString = quest.currentWaveId.ToString("00");
        var maxWaveIdString = quest.questExecuteDocument.appearTableDocument.LastWaveId.ToString("00");

        // 残りとめ数
        var currentCurrentFrame = int.Parse(currentWaveIdString[1].ToString()) + 1;
        // Child 4 of the root's first child shows the current wave. Child 3 is used below for the
        // last wave.
        var currentMovieClip = root.getChildAt<pumpkin.display.MovieClip>(0).getChildAt<pumpkin.display.MovieClip>(4);
        // Frame 1 (digit 0) also gets an explicit stop() before gotoAndStop.
        if (currentCurrentFrame < 2) currentMovieClip.stop();
        currentMovieClip.looping = false;
        currentMovieClip.gotoAndStop(currentCurrentFrame);
        
        // 全体とめ数
        var maxCurrentFrame = int.Parse(maxWaveIdString[1].ToString()) + 1;
        var maxMovieClip = root.getChildAt<pumpkin.display.MovieClip>(0).getChildAt<pumpkin.display.MovieClip>(3);
        if (maxCurrentFrame < 2) maxMovieClip.stop();
        maxMovieClip.looping = false;
        maxMovieClip.gotoAndStop(maxCurrentFrame);
    }

    private bool isEnd;
    public IEnumerator WaitForEnd() {
        while (!isEnd) {
            yield return new WaitForSeconds(0.1f);
        }   
    }
}
