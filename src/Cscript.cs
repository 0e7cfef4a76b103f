/*
 * Every frame, rewrites each UI Text with its localized string from Lang.Instance().getWord, keyed
 * by English phrases. Because it runs in Update, a language switch shows on the next frame, and
 * any unassigned Text field throws on every frame.
 */
using UnityEngine.UI;
using UnityEngine;

public class Cscript : MonoBehaviour
{
    public Text gameTil;
	public Text volTxt;
	public Text LevelTxtPrefix;
	public Text HoldToText;
	public Text TextGameOver;
	public Text Notquiteright;
	public Text Retry;
	public Text scnedTxt;
	public Text ToPostOver;
	public Text levelPas;
	public Text newTxt;
	public Text LevelTxt;
	public Text step1;
	public Text step2;
	public Text step21;
	public Text step3;
	public Text step4;
	public Text step5;


    void Update()
    {
		
		gameTil.text = Lang.Instance().getWord("POTTERY");
		volTxt.text = Lang.Instance().getWord("VOLUME");
		LevelTxtPrefix.text = Lang.Instance().getWord("LEVEL");
		// Two lookups joined by a newline give this label two lines; Notquiteright is built the
		// same way.
		HoldToText.text = Lang.Instance().getWord("HOLD TO CARVE") +"\n" +Lang.Instance().getWord("MATCH THE SHAPE");
		TextGameOver.text = Lang.Instance().getWord("GAME OVER");
		Notquiteright.text = Lang.Instance().getWord("NOT QUITE RIGHT") +"\n" + Lang.Instance().getWord("TRY AGAIN");
		Retry.text = Lang.Instance().getWord("RETRY");
		// Keys are passed exactly as written, doubled spaces included.
		scnedTxt.text = Lang.Instance().getWord("SECOND  CHANCE");
		ToPostOver.text = Lang.Instance().getWord("TAP SCREEN  TO CONTINUE");
		levelPas.text = Lang.Instance().getWord("LEVEL COMPLETE");
		newTxt.text = Lang.Instance().getWord("NEW RECORD");
		LevelTxt.text = Lang.Instance().getWord("LEVEL");
		step1.text = Lang.Instance().getWord("TOUCH THE SIDES  OF THE SCREEN TO USE THE TOOL  AND GENTLY  THROW THE POT");
        // step1 and step2 use the same key, so both show the same text.
        step2.text = Lang.Instance().getWord("TOUCH THE SIDES  OF THE SCREEN TO USE THE TOOL  AND GENTLY  THROW THE POT");
		step21.text = Lang.Instance().getWord("TO BEAT THE LEVEL REVEAL THE GREEN SHAPE INSIDE  OF THE CLAY");
		step3.text = Lang.Instance().getWord("DO NOT TOUCH THE GREEN SHAPE OR YOU WILL LOSE 1 STAR");
		step4.text = Lang.Instance().getWord("THREE MISTAKES AND YOU LOSE THE LEVEL");
		step5.text = Lang.Instance().getWord("EVERY 5TH IS A BONUS LEVEL. NO GUIDE! NO RETRY! 5 TIMES THE POINTS");
		
    }
}
