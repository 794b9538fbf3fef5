using Rewired;
using UnityEngine;
using UnityEngine.UI;

public partial class DamageableEntity : Entity
{
    /// <summary>
    /// Values are spaced in hundreds so new kinds can be placed between them. Unity stores enum
    /// fields as their integer value, so changing an existing number changes what is already saved.
    /// </summary>
    public enum eDamageAnimType
    {
        no_damageanim = 0,		//움직임 변경 없음.
        alone = 100,			//나만 변경.
        hit = 200,				//피격된것 처럼 보임, 원래 하던건 그대로 처리함.		hit 한 자리에 그대로 애니메이션 재생  (화살, 파편 등등)
        knock = 300,			//히트, 넉백				넉백 한 자리에서 밀림.		(공격자의 위치에 따라 반대방향으로 넉백됨.)
        push = 400,				//억제						앞으로 튀어나오면서 밀림(공격자의 위치에 따라 앞으로 밀림)	(넉백과 뒤집어보세요)
        yx = 500,				//					방법 2								앞으로 튀어나오면서 밀림		(공격자의 위치에 따라 앞으로 밀림).			(푸쉬와 같음)
        hit_anim_from_code = 600,
        trap_hit = 700,
        bear_trap = 800,		//대미지 없음. 넉백은 이동방향의 반대방향에서 재생.	
    }

	/// <summary>
	/// As with eDamageAnimType, the numbers are spaced to leave room for new types. Keep existing
	/// values as they are, because saved fields hold the number.
	/// </summary>
	public enum eDamageType
	{
		normal = 0,
		bullet = 10,			//총알에 맞았을 경우
		explosion = 20,			//폭발 등 큰 파편
		arrow = 30,				//화살

		bleed = 200,			//피가 난다.

		fire = 300,				//불

		ice = 400,				//얼음
		acid = 500,				//산성
		smoke = 600,			//연기.

		electricity = 700,		//전기.
		oil = 800,			//기름

		poison = 900,			//독.
		water = 1000,			//물
		dark_fire = 1100,		//어둠의 불?
	}

	/// <summary>
	/// 버프의 종류를 규정한다.
	/// </summary>
	public enum eBuffType
	{
		/// <summary>
		/// Zero is the default of an unset field, so it stands for no buff.
		/// </summary>
		invalid = 0,

		enraged = 100,              //몬스터 - 격노 상태, 공격력 인상, 만약 현재 버프를 흭득하는데 이미 격노 상태라면 격노 타이머가 초기화 됨.
		electric_aura = 200,        //몬스터 - 전기 오라 상태, 주변의 플레이어가 전기 피해 받음.
		shield = 300,               //몬스터 - 보호막 상태, 데미지 무효하는 보호막 생김, 만약 보호막이 있다면 추가.

		bear_trapped = 400,         //플레이어 - 곰덫에 걸림, 이동 속도가 현재의 1/3로 떨어짐.
		dance = 500,                //플레이어 - 춤을 추는 상태, 어떠한 행동과 피격도 무시함.
		invulnerability = 600,      //플레이어, 몬스터 - 무적 상태
		/// <summary>
		/// Kept apart from invulnerability (600) so bosses can be handled separately.
		/// </summary>
		invulnerability_boss = 610, //보스 - 무적 상태
		flow = 700,                 //플레이어 - 백전불퇴의 용사 스킬을 썼을떄 걸리는 버프.
		vengeance = 800,            //플레이어 - 복수 스킬을 썼을떄 걸리는 버프.

		sprint = 900,               //플레이어 - 전속력, 이동 카운트 스톱. access rate 증가.

		firecracker_shoes = 1000,	//플레이어 - 폭죽 신발 착용, 벽 충돌시 폭발 발생.

        slow_healing_large = 1100,	//플레이어 - 혈흔 효과 큰것.
        slow_healing_medium = 1200,	//플레이어 - 혈흔 효과 중간.
        slow_healing_small = 1300,	//플레이어 - 혈흔 효과 작은것.

		drunk = 1400,               //플레이어 - 고대의 대폭죽 아이템, 만취로 하는 행동x

		slug = 1500,                //플레이어 - 슬롯에 걸림, 공격 !!불가능, 움직임!! 정지
		disorientation = 1600,      //플레이어 - 지도 회전버프. 지도 UI에 뒤집힘 or 회전을 적용시킨다.
		uglyface = 1700,            //플레이어 - 주변의 적들을 공격이 일반 공격으로만 고정되고 행동 불가능, 플레이어 발 뒤에 이펙트 있음.
		shithead = 1800,            //플레이어 - 뻐끔대는 효과 생김.
		steroid = 1900,             //플레이어 - 스테로이드, 공격력 증가.

		/// <summary>
		/// This lasts for the whole run, unlike the timed buffs.
		/// </summary>
		curse_of_chief = 2000,      //플레이어 - 족장(무기상)의 저주, 게임 진행 동안 최대체력이 1땡 줄어든채로 진행하게 됨.
									//			(만약 1이 mag의 1칸을 의미한다면, 1만큼의 mag 칸이 줄어듬)

        weak = 2100,                //플레이어 - 정신 약화, 씬 마다 깜빡깜빡, 방어력 감소
		vulnerable = 2200,			//몬스터 - 방어력 감소

		barbed_wire = 2400,         //플레이어 - 가시덩쿨, 삐져나온 가시에 맞으면 출혈.
		magnet_of_betrayal = 2500,  //플레이어 - 배신의 자석(보스 스킬 - 부활), 적이 부활할 대상을 플레이어로 인식.
	}
}
