/*
 * Holds the bound state of one general's row: its identity, names, level, star, power, status,
 * selection and the commands a row view can invoke. Every property except ModelMeta and
 * RemainSecond goes through SetProperty, so bound views follow its changes. UpdateCountDown turns
 * Status and RemainSecond into the TravelInfo text. For the moving statuses each call uses up one
 * second of RemainSecond, so it has to be called once per elapsed second for the text to track
 * real time.
 */
using MongoDB.Bson;
using Peppermint.DataBinding;
using System;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using UnityEngine;

public partial class 视图_皇城争夺战
{
    public class AttackMemberViewModel : BindableObject
    {
        /// <summary>
        /// Plain field rather than a bound property, so setting it notifies nothing. The list
        /// handlers in the outer class set it to the matching animal's PrefabModel, and set
        /// ModelName from that model's Name.
        /// </summary>
        public ModelObject ModelMeta;
        
        ObjectId _id;
        public  ObjectId Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        ICommand _clickCommand;
        public  ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }

        //武将名字
        string _animalName;
        public string AnimalName
        {
            get => _animalName;
            set => SetProperty(ref _animalName, value);
        }
        //持有者名字
        string _ownerName;

        public string OwnerName
        {
            get => _ownerName;
            set => SetProperty(ref _ownerName, value);
        }

        //所属城市名字
        string _cityName;

        public string CityName
        {
            get => _cityName;
            set => SetProperty(ref _cityName, value);
        }
        /// <summary>
        /// Plain field with no change notification; bindings only see the TravelInfo text that
        /// UpdateCountDown derives from it. As a short it holds at most 32767 seconds, a little
        /// over nine hours.
        /// </summary>
        public short RemainSecond;
        //旅途信息
        string _travelInfo;

        public string TravelInfo
        {
            get => _travelInfo;
            set => SetProperty(ref _travelInfo, value);
        }
        //帮派名称
        string _factionName;

        public string FactionName
        {
            get => _factionName;
            set => SetProperty(ref _factionName, value);
        }
        //武将状态
        CityAnimalStatus _status;

        public CityAnimalStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        //武将动态形象名字
        string _modelName;
        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        //武将等级
        int _level;

        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        //武将星级
        int _star;

        public int Star
        {
            get => _star;
            set => SetProperty(ref _star, value);
        }

        //战力
        int _power;
        public int Power
        {
            get => _power;
            set => SetProperty(ref _power, value);
        }

        //是否选中该武将
        bool _selected;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        //选中
        ICommand _selectCommand;
        public ICommand SelectCommand
        {
            get => _selectCommand;
            set => SetProperty(ref _selectCommand, value);
        }

        //进攻
        ICommand _attackCommand;
        public ICommand AttackCommand
        {
            get => _attackCommand;
            set => SetProperty(ref _attackCommand, value);
        }

        //撤回
        ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value);
        }

        //查看
        ICommand _viewCommand;
        public ICommand ViewCommand
        {
            get => _viewCommand;
            set => SetProperty(ref _viewCommand, value);
        }

        //加速
        ICommand _speedUpCommand;
        public ICommand SpeedUpCommand
        {
            get => _speedUpCommand;
            set => SetProperty(ref _speedUpCommand, value);
        }

        /// <summary>
        /// Star arrives as a byte and is widened to int. Both values go through the property
        /// setters, so a row is created with its star and power already set, and the caller fills
        /// in the remaining fields afterwards.
        /// </summary>
        public AttackMemberViewModel(byte star, int power)
        {
            Star = star;
            Power = power;
        }
        //showCityName是否展示城市名字
        public void UpdateCountDown(bool showCityName)
        {
            // Stationary statuses show no countdown and leave RemainSecond untouched. 圆通中 shows
            // only its name; 派驻中 shows its name followed by CityName when showCityName is true.
            if (Status == CityAnimalStatus.圆通中 || Status == CityAnimalStatus.派驻中)
            {
                if (Status == CityAnimalStatus.圆通中)
                {
                    // Enum ToString yields the member name, so the shown text is the status name
                    // itself.
                    TravelInfo =Status.ToString();
                }
                else if(Status == CityAnimalStatus.派驻中)
                {
                    if (showCityName)
                    {
                        TravelInfo =Status.ToString() + CityName;

                    }
                    else
                    {
                        TravelInfo =Status.ToString();
                    }
                }
            }
            else
            {
                // For every other status nothing changes once the remainder is used up, so
                // TravelInfo keeps the last countdown text it was given.
                if (RemainSecond <= 0)
                {
                    return;
                }
                if (RemainSecond > 0)
                {
                    // The decrement happens before formatting, so the text shows the time after
                    // this second. For example, 3601 becomes 3600, which shows as 01:00:00.
                    RemainSecond--;
                    TimeSpan ts = TimeSpan.FromSeconds(RemainSecond);
                    // Only 在路上 and 往回走 produce text; any other moving status still uses up a
                    // second but leaves TravelInfo as it was.
                    if (Status == CityAnimalStatus.在路上)
                    {
                        // From one hour up the hours are included. Below one hour only minutes and
                        // seconds are shown.
                        if (RemainSecond >= 3600)
                        {
                            if (showCityName)
                            {
                                // The colons are escaped because custom TimeSpan formats accept
                                // literal characters only when escaped. hh is the hour component,
                                // so 3725 decremented to 3724 reads 01:02:04.
                                TravelInfo =String.Format("{0:hh\\:mm\\:ss}抵达{1}", ts, CityName);
                            }
                            else
                            {
                                TravelInfo =String.Format("{0:hh\\:mm\\:ss}抵达", ts);
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                // Under an hour only minutes and seconds show, so 60 decremented
                                // to 59 reads 00:59.
                                TravelInfo =String.Format("{0:mm\\:ss}抵达{1}", ts, CityName);
                            }
                            else
                            {
                                TravelInfo =String.Format("{0:mm\\:ss}抵达", ts);
                            }
                        }

                    }
                    else if (Status == CityAnimalStatus.往回走)
                    {

                        if (RemainSecond >= 3600)
                        {
                            if (showCityName)
                            {
                                // With the city, the text names where the troop returns from;
                                // without it, the text reads as the time until the troop returns.
                                TravelInfo =String.Format("{0:hh\\:mm\\:ss}从{1}返回", ts, CityName);
                            }
                            else
                            {
                                TravelInfo =String.Format("{0:hh\\:mm\\:ss}后返回", ts);
                            }
                        }
                        else
                        {
                            if (showCityName)
                            {
                                TravelInfo =String.Format("{0:mm\\:ss}从{1}返回", ts, CityName);
                            }
                            else
                            {
                                TravelInfo =String.Format("{0:mm\\:ss}后返回", ts);
                            }
                        }

                    }
                }

            }

        }
    }
}
