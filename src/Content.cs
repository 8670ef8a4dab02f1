/*
 * Maps a content type string and numeric id to an icon asset path, as a stateless lookup. Types
 * that name one shared icon ignore content_id, and the others append it, so ("unit", 42) gives
 * "unit/unit_square_42". An unrecognised type falls to default and returns an empty string rather
 * than null.
 */
using UnityEngine;

public class Content
{
    public static string IconAssetName(string type_name, int content_id = 0)
    {
        string icon_path = string.Empty;
        switch (type_name)
        {
        case "battle_point":
            icon_path = "common_icon/bp";
            break;
        case "unit":
            icon_path = string.Format("unit/unit_square_{0}", content_id);
            break;
        // item_normal and item resolve to the same path, as do gacha and gacha_ticket further
        // down, so either spelling of these types finds the same icon.
        case "item_normal":
            icon_path = string.Format("common_icon/item_{0}", content_id);
            break;
        case "item":
            icon_path = string.Format("common_icon/item_{0}", content_id);
            break;
        case "gacha_point":
            icon_path = "common_icon/gold";
            break;
        case "gacha":
            icon_path = string.Format("common_icon/gacha_ticket_{0}",content_id);
            break;
        case "coin":
            icon_path = "common_icon/diamond";
            break;
        case "monster":
            icon_path = string.Format("monster/monster_square_{0}", content_id);
            break;
        case "skill":
            icon_path = string.Format("skill/skill_{0}", content_id);
            break;
        case "medal":
            icon_path = "common_icon/medal";
            break;
        case "raremedal":
            icon_path = "common_icon/rare_medal";
            break;
        case "guild_asset":
            icon_path = "common_icon/material";
            break;
        case "powerupitem":
        case "powerup_item":
            icon_path = string.Format("common_icon/powerup_item_{0}", content_id);
            break;
        case "gacha_ticket":
            icon_path = string.Format("common_icon/gacha_ticket_{0}",content_id);
            break;
        default:
            break;
        }
        return icon_path;
    }
}
