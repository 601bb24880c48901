/*
 * Shows either kill progress or play-time progress as a percentage label and a fill bar whose
 * width is a fraction of its starting width.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShipProgressBars : MonoBehaviour
{
 enum PBType{Counter, Timer}
 [SerializeField] private PBType _type;

 [SerializeField] TextMeshProUGUI _percentageText;

 [SerializeField] RectTransform _fill;
 [SerializeField] Vector2 _fillSize;
 private float _percentageNum;
 Color _baseFillColor;
 Color _baseTextColor;


 // Start is called before the first frame update
 void Start()
 {
 // This starting size is the full-bar size that SetPBAmount scales from.
 _fillSize = _fill.sizeDelta;
 _percentageText.color = Color.red;

 _percentageText.outlineWidth = 0.05f;
 _percentageText.outlineColor = new Color(255,255,255,255);
 _baseFillColor = _fill.GetComponent<Image>().color;
 // This is read after the red assignment above, so the restored text colour is red.
 _baseTextColor = _percentageText.color;
 }

 // Update is called once per frame
 void Update()
 {
    if(_type ==PBType.Counter){
 // The cast makes this a float division: 3 kills of 4 gives 0.75, shown as "75.0%".
 _percentageNum = (float)ShipGameManager.instance.currentKillCount/ShipGameManager.instance.maxKillCount;
 _percentageText.text = (_percentageNum*100).ToString("F1");
        _percentageText.text+="%";
    }
        else if(_type ==PBType.Timer){
_percentageNum = ShipGameManager.instance.currentPlayTime/ShipGameManager.instance.maxPlayTime;
 _percentageText.text = (_percentageNum*100).ToString("F1");
        _percentageText.text+="%";
        }
        


 

 // Only counter bars are capped: past 100% the fill stays full and turns red with yellow text,
 // while timer bars get the raw fraction.
 if (_type ==PBType.Counter && (_percentageNum > 1))
 {
    SetPBAmount(1);
 _fill.GetComponent<Image>().color = Color.red;
 _percentageText.color = Color.yellow;
 }
 else
 {
SetPBAmount(_percentageNum);
 _fill.GetComponent<Image>().color = _baseFillColor;
 _percentageText.color = _baseTextColor;
 }

 }

 public void SetPBAmount(float val){
 // Only the width scales, so 0.5 gives half the starting width at the same height.
 _fill.sizeDelta = new Vector2(val * _fillSize.x, _fillSize.y);
 }
}
