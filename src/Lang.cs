/*
 * Holds fixed Chinese and English UI strings keyed by uppercase English phrases. It returns the
 * text for a key in the active language, or a fixed marker string when the key is missing. A
 * single instance is created when the class loads, filling both tables once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lang
{
    /// <summary>
    /// Built during static initialization, so init has already run before Instance() can return it.
    /// </summary>
    private static Lang _instance = new Lang();
    Dictionary<string, string> cn = new Dictionary<string, string>();
    Dictionary<string, string> eng = new Dictionary<string, string>();
    /// <summary>
    /// Starts true, and nothing in the class changes it, so lookups use the Chinese table.
    /// </summary>
    bool isCn = true;

    Lang()
    {
        init();
    }
    public static Lang Instance()
    {
        return _instance;
    }

    /// <summary>
    /// Add throws on duplicate keys, so calling init again after construction raises
    /// ArgumentException.
    /// </summary>
    public void init()
    {
        cn.Add("POTTERY","  ");
        cn.Add("VOLUME","音量");
        cn.Add("LEVEL","关卡");
        cn.Add("HOLD TO CARVE","持续雕刻");
        cn.Add("MATCH THE SHAPE","出现应有的形状！");
        cn.Add("RETRY","重试");
        cn.Add("SECOND  CHANCE","第二次机会？");
        cn.Add("GAME OVER","游戏结束");
        cn.Add("NOT QUITE RIGHT","不是非常正确");
        cn.Add("TAP SCREEN  TO CONTINUE","点击屏幕继续");
        cn.Add("LEVEL COMPLETE","通关啦！");
        cn.Add("TRY AGAIN","再试一次！");
        cn.Add("NEW RECORD","新纪录！");
        // Values embed \n so the UI text breaks across lines. Keys must match exactly, including
        // the double spaces some of them contain.
        cn.Add("THREE MISTAKES AND YOU LOSE THE LEVEL","出现三次错误，\n当前关卡失败");
        cn.Add("EVERY 5TH IS A BONUS LEVEL. NO GUIDE! NO RETRY! 5 TIMES THE POINTS","每五关是一个奖励关卡，\n没有指引！\n不能重试！\n五倍积分！");
        cn.Add("DO NOT TOUCH THE GREEN SHAPE OR YOU WILL LOSE 1 STAR","请不要动绿色部分，\n否则你将失去一个星");
        cn.Add("TOUCH THE SIDES  OF THE SCREEN TO USE THE TOOL  AND GENTLY  THROW THE POT","触摸屏幕使用錾刀\n把多余的土刮掉");
        cn.Add("TO BEAT THE LEVEL REVEAL THE GREEN SHAPE INSIDE  OF THE CLAY","刮掉当前关卡的土，\n让内部的绿色显示出来");
        cn.Add("TUTORIAL","指引");

        eng.Add("POTTERY", "Pottery");
        eng.Add("VOLUME", "volume");
        eng.Add("LEVEL", "Level");
        eng.Add("HOLD TO CARVE", "Hold to carve");
        eng.Add("MATCH THE SHAPE", "Match the shape！");
        eng.Add("RETRY", "Retry");
        eng.Add("SECOND  CHANCE", "Second  Chance？");
        eng.Add("GAME OVER", "GAME OVER");
        eng.Add("NOT QUITE RIGHT", "Not quite right");
        eng.Add("TAP SCREEN  TO CONTINUE", "Tap screen  to continue");
        eng.Add("LEVEL COMPLETE", "Level Complete！");
        eng.Add("TRY AGAIN", "Try again！");
        eng.Add("NEW RECORD", "NEW RECORD！");
        eng.Add("THREE MISTAKES AND YOU LOSE THE LEVEL", "Three mistakes and \nyou lose the level");
        eng.Add("EVERY 5TH IS A BONUS LEVEL. NO GUIDE! NO RETRY! 5 TIMES THE POINTS", "Every 5th is a Bonus Level. \nNo Guide! \nNo Retry! \n5 times the points");
        eng.Add("DO NOT TOUCH THE GREEN SHAPE OR YOU WILL LOSE 1 STAR", "Do not touch the \ngreen shape or \nyou will lose 1 star");
        eng.Add("TOUCH THE SIDES  OF THE SCREEN TO USE THE TOOL  AND GENTLY  THROW THE POT", "Touch the sides  \nof the screen to use the tool  \nand gently  throw the pot");
        eng.Add("TO BEAT THE LEVEL REVEAL THE GREEN SHAPE INSIDE  OF THE CLAY", "To beat the level reveal \nthe green shape \ninside  of the clay");
        eng.Add("TUTORIAL", "Tutorial");
    }

    public string getWord(int key)
    {
        // Looks up the key's decimal text, so 5 becomes "5".
        string str = key.ToString();
        if (isCn)
        {
            if (cn.ContainsKey(str))
            {
                return cn[str];
            }
        }
        else
        {
            if (eng.ContainsKey(str))
            {
                return eng[str];
            }
        }
        // A miss returns "404" without trying the other language's table.
        return "404";
    }

    public string getWord(string key)
    {
        if(isCn)
        {
            if (cn.ContainsKey(key))
            {
                return cn[key];
            }
        }
        else
        {
            if (eng.ContainsKey(key))
            {
                return eng[key];
            }
        }
        // A miss, including a case mismatch, returns "404Nofund" rather than the key itself.
        return "404Nofund";
    }
}
