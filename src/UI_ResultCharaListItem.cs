/*
 * Shows one character's results after a quest. It first fills every label with the before stats
 * and loads and poses the character model. Half a second later it starts three iTween value tweens
 * on this object: a ping-pong alpha pulse for the LEVEL UP label, a counting sound named "se", and
 * the experience count named "exp". The exp tween raises the shown level as thresholds pass. Its
 * completion handler shows the after stats, stops "se", marks the item complete and calls
 * onComplete. Skip ends the exp tween early, and the detail button works only after completion.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class UI_ResultCharaListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;    //名前
	[SerializeField]
	private UILabel m_LabelLevel;   //レベル
	[SerializeField]
	private UILabel m_LabelLevelAdd;//獲得経験値によるレベルの増加量
	[SerializeField]
	private UILabel m_LabelExp;     //経験値
	[SerializeField]
	private UILabel m_LabelExpAdd;  //獲得経験値
	[SerializeField]
	private UILabel m_LabelHP;      //HP
	[SerializeField]
	private UILabel m_LabelHPAdd;   //HP上昇値
	[SerializeField]
	private UILabel m_LabelSP;      //SP
	[SerializeField]
	private UILabel m_LabelSPAdd;   //SP上昇値
	[SerializeField]
	private UILabel m_LabelAtk;     //攻撃力
	[SerializeField]
	private UILabel m_LabelAtkAdd;  //攻撃力上昇値
	[SerializeField]
	private UILabel m_LabelDef;     //防御力
	[SerializeField]
	private UILabel m_LabelDefAdd;  //防御力上昇値
	[SerializeField]
	private UILabel m_LabelHit;     //命中力
	[SerializeField]
	private UILabel m_LabelHitAdd;  //命中力上昇値
	[SerializeField]
	private UILabel m_LabelAgi;     //回避力
	[SerializeField]
	private UILabel m_LabelAgiAdd;  //回避力上昇値
	[SerializeField]
	private UISlider m_SliderExp;   //Expゲージ
	[SerializeField]
	private UILabel m_LabelLevelUp; //LEVELUP!!
	[SerializeField]
	private GameObject m_ModelParent;   //キャラモデルの親
	private UnitModel.Param m_Unit;   //キャラクターカード
	private Player m_Player;    //キャラクター
	private bool m_IsComplete;  //アニメーションが完了してるか

	/// <summary>
	/// キャラクターの経験値、レベルの変動を表示
	/// </summary>
	/// <param name="unit">キャラクター情報</param>
	/// <param name="uc">獲得したユニットのパラメータ</param>
	public void Open(UnitModel.Param unit, QuestCompleteModel.UserCard uc, System.Action onComplete)
	{
		// Open returns at once; onComplete is called later from the exp tween's completion
		// handler.
		StartCoroutine(Open_Impl(unit,uc,onComplete));
	}

	IEnumerator Open_Impl(UnitModel.Param unit, QuestCompleteModel.UserCard uc, System.Action onComplete)
	{
		this.m_Unit = unit;
		m_IsComplete = false;

		//ステータスの値を仮表示
		m_LabelName.text = unit.FullName;
		m_LabelLevel.text = uc.before.level.ToString();
		m_LabelLevelAdd.text = string.Empty;
		m_LabelExp.text = uc.before.exp.ToString();
		m_LabelExpAdd.text = string.Empty;
		m_LabelHP.text = uc.before.hp.ToString();
		m_LabelHPAdd.text = string.Empty;
		m_LabelSP.text = uc.before.sp.ToString();
		m_LabelSPAdd.text = string.Empty;
		m_LabelAtk.text = uc.before.atk.ToString();
		m_LabelAtkAdd.text = string.Empty;
		m_LabelDef.text = uc.before.def.ToString();
		m_LabelDefAdd.text = string.Empty;
		m_LabelHit.text = uc.before.hit.ToString();
		m_LabelHitAdd.text = string.Empty;
		m_LabelAgi.text = uc.before.agi.ToString();
		m_LabelAgiAdd.text = string.Empty;
		// The slider starts at the before exp's fraction of the before level's range.
		m_SliderExp.value = GetExpSliderValue(uc.before.level,uc.before.exp,uc);
		m_LabelLevelUp.gameObject.SetActive(false);

		//キャラモデルのロード
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(unit));
		// The model is created on the WCAT_UI layer, parented under m_ModelParent, and turned 180°
		// so that it faces the camera side.
		m_Player = Singleton<CharacterManager>.I.PopOutGameCharacter(unit,Vector3.zero,Quaternion.identity,LayerMask.NameToLayer("WCAT_UI"));
		m_Player.transform.parent = m_ModelParent.transform;
		m_Player.transform.localPosition = Vector3.zero;
		m_Player.transform.localScale = Vector3.one;
		m_Player.transform.localRotation = Quaternion.AngleAxis(180.0f,Vector3.up);
		m_Player.TargetRotate = Quaternion.AngleAxis(180.0f,Vector3.up);
		Motion.PlayIdleForInn(0,m_Player.animation, m_Player.unit.Card.motionType, m_Player.EquipWeapon.type, ref m_Player.currentAnimationName);

		//0.5秒待ってアニメーション開始
		yield return new WaitForSeconds(0.5f);

		System.Action<float> UpdateLevelUpColor = val => {
			Color color = m_LabelLevelUp.color;
			// Alpha follows the tween only while the label's scale is at most 1. During the
			// level-up pop, which scales it from 1.5 down to 1, it stays fully opaque.
			color.a = m_LabelLevelUp.transform.localScale.x <= 1.0f ? val : 1.0f;
			m_LabelLevelUp.color = color;
		};

		//LevelUpと表示
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"from",0.2f,
				"to",1,
				"time",0.75f,
				"loopType",iTween.LoopType.pingPong,
				"easeType",iTween.EaseType.easeOutQuad,
				"onupdate",UpdateLevelUpColor));

		int countSE = 0;
		System.Action<float> UpdateCallSE = val => {
			countSE++;
			// The count sound plays on every second update. The 60 s length only bounds it, since
			// CompleteExpView stops the tween by name.
			if (countSE % 2 == 0) {
				Singleton<SoundManager>.I.Play(SoundManager.SE.count,false,0f);
			}
		};

		iTween.ValueTo(this.gameObject, iTween.Hash(
				"name","se",
				"from",0,
				"to",1,
				"time",60,
				"onupdate",UpdateCallSE));

		//値見えてく
		m_LabelLevel.gameObject.SetActive(true);
		m_LabelExp.gameObject.SetActive(true);
		m_SliderExp.gameObject.SetActive(true);

		//経験値全表示
		int addExp = uc.after.exp - uc.before.exp;
		// nowLevel is captured by the lambda and carried across updates, so each level-up plays
		// its effects only once.
		int nowLevel = uc.before.level;

		System.Action<float> UpdateExpView = val => {
			float exp = addExp*val;
			// nowExp is the total exp, compared directly to the level's expNext; e.g. before exp
			// 90, addExp 30 and val 0.5 give 105.
			float nowExp = uc.before.exp+exp;	//未獲得の経験値 + 現在のEXPレベルの合計
			// A loop rather than an if lets one update pass several levels. For a level absent
			// from expInfos, GetExpMax returns int.MaxValue, which stops the loop; e.g. with
			// expNext 100, a nowExp of 105 moves the level up by one.
			while(nowExp >= GetExpMax(nowLevel,uc)) {
				nowLevel = nowLevel+1;
				m_LabelLevel.text = nowLevel.ToString();
				m_LabelLevelAdd.text = string.Format("({0})","↑" + (nowLevel - uc.before.level).ToString("#,0"));
				m_LabelLevel.color = m_LabelLevelAdd.color;
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup,false);
				m_LabelLevelUp.gameObject.SetActive(true);
				m_LabelLevelUp.gameObject.transform.localScale = Vector3.one*1.5f;
				iTween.ScaleTo (m_LabelLevelUp.gameObject,iTween.Hash("scale",Vector3.one,"time",0.5f,"islocal",true,"easeType",iTween.EaseType.easeInCubic));

				if (m_Player != null)
				{
					Motion.CrossFadeWin(m_Player.animation, m_Player.EquipWeapon.type, ref m_Player.currentAnimationName);
				}
			}

			//経験値の変動
			m_LabelExp.text = nowExp.ToString("#,0");
			// The gain text and colour appear once the shown total differs from the starting exp.
			if (uc.before.exp != nowExp) {
				m_LabelExpAdd.text = string.Format("({0})","↑"+exp.ToString("#,0"));
				m_LabelExp.color = m_LabelExpAdd.color;
			}

			//ゲージの変動
			m_SliderExp.value = GetExpSliderValue(nowLevel, uc.before.exp+exp, uc);
		};

		//アニメーション完了後の処理
		System.Action CompleteExpView = () => {
			//経験値即時表示
			UpdateExpView(1.0f);

			//HPやSPの更新（レベルの変動ないなかったら変動表示しない）
			if (uc.before.level != uc.after.level)
			{
				m_LabelHP.text = uc.after.hp.ToString("#,0");
				m_LabelSP.text = uc.after.sp.ToString("#,0");
				m_LabelAtk.text = uc.after.atk.ToString("#,0");
				m_LabelDef.text = uc.after.def.ToString("#,0");
				m_LabelHit.text = uc.after.hit.ToString("#,0");
				m_LabelAgi.text = uc.after.agi.ToString("#,0");

				if (uc.after.hp != uc.before.hp) {
					m_LabelHPAdd.text = string.Format("({0})","↑" + (uc.after.hp - uc.before.hp).ToString("#,0"));
					m_LabelHP.color = m_LabelHPAdd.color;
				}
				
				if (uc.after.sp != uc.before.sp) {
					m_LabelSPAdd.text = string.Format("({0})","↑" + (uc.after.sp - uc.before.sp).ToString("#,0"));
					m_LabelSP.color = m_LabelSPAdd.color;
				}
				
				if (uc.after.atk != uc.before.atk) {
					m_LabelAtkAdd.text = string.Format("({0})","↑" + (uc.after.atk - uc.before.atk).ToString("#,0"));
					m_LabelAtk.color = m_LabelAtkAdd.color;
				}
				
				if (uc.after.def != uc.before.def) {
					m_LabelDefAdd.text = string.Format("({0})","↑"+(uc.after.def - uc.before.def).ToString("#,0"));
					m_LabelDef.color = m_LabelDefAdd.color;
				}
				
				if (uc.after.hit != uc.before.hit) {
					m_LabelHitAdd.text = string.Format("({0})","↑"+(uc.after.hit - uc.before.hit).ToString("#,0"));
					m_LabelHit.color = m_LabelHitAdd.color;
				}
				
				if (uc.after.agi != uc.before.agi) {
					m_LabelAgiAdd.text = string.Format("({0})","↑"+(uc.after.agi - uc.before.agi).ToString("#,0"));
					m_LabelAgi.color = m_LabelAgiAdd.color;
				}
			}

			iTween.StopByName(this.gameObject,"se");
			m_IsComplete = true;

			if (onComplete != null)
			{
				onComplete();
			}
		};

		//経験値変動開始
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"name","exp",
				"from",0,
				"to",1,
				"time",(uc.after.exp - uc.before.exp > 0) ? 2.0f : 0.01f,
				"onupdate",UpdateExpView,
				"oncomplete",CompleteExpView));
	}

	private int GetExpMax(int level,QuestCompleteModel.UserCard uc)
	{
		// Returns the expNext of the first entry for this level. A missing level gives
		// int.MaxValue, so it is never reached.
		var levelInfos = uc.expInfos.Where(i => i.level == level);
		if (levelInfos.Count() <= 0)
		{
			return int.MaxValue;
		}
		return levelInfos.FirstOrDefault().expNext;
	}

	private int GetExpMin(int level,QuestCompleteModel.UserCard uc)
	{
		// Returns the expPrev of the first entry for this level, or 0 when the level is missing.
		var levelInfos = uc.expInfos.Where(i => i.level == level);
		if (levelInfos.Count() <= 0)
		{
			return 0;
		}
		return levelInfos.FirstOrDefault().expPrev;
	}

	private float GetExpSliderValue(int level, float exp, QuestCompleteModel.UserCard uc)
	{
		// The result is the fraction of the way from the level's expPrev to its expNext; e.g.
		// range 100 to 250 with exp 175 gives 0.5.
		float max = (float)GetExpMax(level,uc);
		float min = (float)GetExpMin(level,uc);
		return (exp - min) / (max - min);
	}


	/// <summary>
	/// タップされたら演出中ならスキップする
	/// </summary>
	public void Skip()
	{
		// Only the "exp" tween is targeted; the LEVEL UP alpha pulse keeps looping.
		iTween.StopAndCompleteByName(this.gameObject,"exp");
	}

	/// <summary>
	/// ボタンインベント用
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button Detail":
			//演出中は表示しない
			if (m_IsComplete == false)
				return;

			// The detail dialog is loaded from Resources, parented under this item and destroyed
			// by its own close callback.
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitDetail")) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.position = Vector3.back;

			UI_UnitDetail detail = obj.GetComponent<UI_UnitDetail>();
			detail.Open(m_Unit,Dialog.Type.OK,(item,ret) => 
			{
				Destroy(detail.gameObject);
			});
			break;
		}
	}
}
