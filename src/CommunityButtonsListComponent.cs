/*
 * Handles taps on community list rows. While recording is active, a tap shows a localized apology
 * modal and plays a sound instead of opening anything. Otherwise it stacks the CommunityResponses
 * page over a modal overlay with its close button hidden, passing the row's "topic_select_option"
 * document. The other list hooks do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommunityButtonsListComponent : ButtonsListComponentBase
{
    MultiFilterButtonListComponent multiFilter_;
    /// <summary>
    /// Searches the list's components lazily; with several matches the last one wins, and with none
    /// the field stays null, so the search repeats on each read.
    /// </summary>
    MultiFilterButtonListComponent multiFilter
    {
        get
        {
            if (multiFilter_ == null)
            {
                foreach (var component in list.components)
                {
                    if (component is MultiFilterButtonListComponent)
                    {
                        multiFilter_ = (MultiFilterButtonListComponent)component;
                    }
                }
            }
            return multiFilter_;
        }
    }

    void Initialize()
    {
        list.ResetPosition();
    }

    public override void OnLoadOption()
    {
    }

    public override void OnPrepareReshow()
    {
    }

    public override void AfterLoadListRows()
    {
    }

    public override bool RowClick(ListRowBase _row)
    {
        if(SingletonAppMonoBehaviour<Common>.instance.IsRecording)
        {
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(/*残念です */Localization.instance.Get("COMMON_TITLE_SORRY")
            , Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING")
            , null);
            SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2");
            // Both branches return false after handling the tap themselves.
            return false;
        }
        var _option = _row.document.doc("topic_select_option");
        PageMessage message = new PageMessage("name=CommunityResponses&method=Stack&base=Common/Pages/CommunityMessages&overlayModal=show&overlayModalCloseButton=hide");
        SingletonAppMonoBehaviour<Common>.instance.ShowPage(message, _option);
        SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2");
        return false;
    }
}
