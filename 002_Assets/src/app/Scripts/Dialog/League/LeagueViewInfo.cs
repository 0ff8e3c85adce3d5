/*
 * Popup that fills its texts and images from one league room template. It shows the translated
 * title, boss name and description, a reward line naming the boss, the soft and premium currency
 * amounts from the template's rewards, and three icons loaded through ResourceCache. Close only
 * hides the object, so the same instance is reused for each Activate.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;

public class LeagueViewInfo : MonoBehaviour
{
    [SerializeField]
    Text TitleText;
    [SerializeField]
    Text NameText;
    [SerializeField]
    Text DescText;
    [SerializeField]
    Text RewardText;
    [SerializeField]
    Text SoftCurrencyAmount;
    [SerializeField]
    Text PremiumCurrencyAmount;
    [SerializeField]
    Image TrophyIcon;
    [SerializeField]
    Image CharIcon;
    [SerializeField]
    Image GangIcon;

    public void Activate(LeagueRoomTemplate template)
    {
        gameObject.SetActive(true);

        Lang.SetTran(TitleText, template.Name);
        Lang.SetTran(NameText, template.BossName);
        Lang.SetTran(DescText, template.Description);
        this.RewardText.text = string.Format(Lang.Tran("leagueview-rewardsfordefeating", "Rewards for defeating {0}"), Lang.Tran(template.BossName));

        var spRes = ArrayUtils.Find(template.Rewards, (s) =>
        {
            return s.type == pelvotro.pangolin.config.ResourceType.SoftCurrency1;
        });

        // The amount is only written when a matching reward is found, so a template without this
        // currency leaves the text as it was.
        if (spRes != null)
        {
            SoftCurrencyAmount.text = spRes.amount.ToString();
        }

        var smRes = ArrayUtils.Find(template.Rewards, (s) =>
        {
            return s.type == pelvotro.pangolin.config.ResourceType.PremiumCurrency;
        });

        if (smRes != null)
        {
            PremiumCurrencyAmount.text = smRes.amount.ToString();
        }

        ResourceCache.LoadSpriteIntoImage(template.WheelIcon, TrophyIcon);
        // Only the boss portrait is loaded with scene scope; the other two icons use the default
        // scope.
        ResourceCache.LoadSpriteIntoImage(template.BossPortrait, CharIcon, ResourceCache.Scope.Scene);
        ResourceCache.LoadSpriteIntoImage(template.GangIcon, GangIcon);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
