/*
 * Shop catalogue: each ShopGood has an id, current and original price, current and original chips,
 * bonus text, VIP points and count; Shop adds VIP level, next level, points required and
 * percentage.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class ShopGood
    {
        public ShopGood()
        {
        }
        public string id { set; get; }
        public double price { set; get; }
        public double originalPrice { set; get; }
        public string bonus { set; get; }
        public long originalChips { set; get; }
        public long chips { set; get; }
        public int vipPoint { set; get; }
        public int count { set; get; }
    }
    public class Shop
    {
        public Shop()
        {
        }
        public int vipLevel { get; set; }
        public int nextVipLevel { get; set; }
        public long vipPointRequired { get; set; }
        public double vipPercentage { get; set; }
        public List<ShopGood> shopGoods { get; set; }
    }
}
