/*
 * Plays scripted win and trinity animations by setting triggers on a list of character views and
 * on the main camera's Animator. The trinity variant also spawns an ultimate effect at a set
 * position.
 */
using UnityEngine;
using Saga;

public class _CreateAnimation : MonoBehaviour
{
    public CharacterBaseView[] charas;

    public GameObject mainCamera;

    public Vector3 ultimatePos;

    public string ultimateType = "FFM";

    void Start()
    {
        var angle =  Vector3.Angle(mainCamera.transform.position, gameObject.transform.Find("chr101_1").transform.position);
    }

    void Update()
    {

    }

    public void StartAnimation(string _animName)
    {
        // Each character receives the "onWin" trigger; _animName goes only to the camera Animator.
        for (var i = 0; i < charas.Length; i++)
        {
            var chara = charas[i];
            var anim = chara.GetComponent<Animator>();
            anim.SetTrigger("onWin");
        }

        var cameraAnim = mainCamera.GetComponent<Animator>();
        cameraAnim.SetTrigger(_animName);
    }

    public void OnWin()
    {
        StartAnimation("onWin");
    }

    public void OnWin2()
    {
        StartAnimation("onWin2");
    }

    public void OnTrinity()
    {
        StartAnimation("onTrinity");

        // エフェクト表示
        var fxName = "Additional/Effects/ultimate_" + ultimateType;
        GameObject fx = Saga.Singleton<EffectManager>.Instance.Get(fxName);

        // A null effect is simply left unplaced.
        if (fx != null)
        {
            fx.transform.position = ultimatePos;
        }
    }
}
