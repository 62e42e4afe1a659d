-- The back end's database (PostgreSQL, through the SQL Server stand-in; load compat.sql first).
-- Tables hold the columns that the models and the SQL of src/ use. Bit columns are smallint.

-- 操作员、权限、单位、地区、科室
create table dm_xtgl_czy (czyid varchar(50) primary key, yhid varchar(50), dwid varchar(50), xm varchar(50), mc varchar(50), ryid varchar(50), lxdh varchar(50), zt smallint default 0);
create table dm_xtgl_czyqx (yhid varchar(50), czyid varchar(50), bm varchar(100), czfs varchar(20));
create table dm_xtgl_dwdm (dwid varchar(50) primary key, yhid varchar(50), mc varchar(100), dqid varchar(20), dqid_xq varchar(20), gl_jb int, zt smallint default 0);
create table dm_xtgl_xzdq (dqid varchar(20) primary key, yhid varchar(50), dqmc varchar(100), dqfhmc varchar(200), arrdqid varchar(100), xian varchar(50), xiang varchar(50), cun varchar(50), xzdqid varchar(20), zt smallint default 0);
create table dm_xtgl_dwdm_bmks (ksid varchar(50) primary key, yhid varchar(50), dwid varchar(50), mc varchar(100), zt smallint default 0);

-- 健康卡、孕产妇基本资料
create table sj_fybj_kxx (kxxid varchar(50) primary key, yhid varchar(50), grid varchar(50), patientid varchar(50), rylb varchar(10), klx varchar(10), kh varchar(50),
    fkdwid varchar(50), fkdwmc varchar(100), fkrq timestamp, fkr varchar(50), zxk smallint, zxyy varchar(200), zt smallint, dwid varchar(50), last_modified timestamp);
create table sj_ycf_jbzl (ycfid varchar(50) primary key, yhid varchar(50), jdyyid varchar(50), kh varchar(50), last_modified timestamp);

-- 生长标准评价
create table dm_xtgl_etbj_bzpj (bzid varchar(50) primary key, yhid varchar(50), zblx varchar(20), dl varchar(20), xb varchar(10), xaxis numeric(10,2),
    d_y_2 numeric(10,3), d_y_1 numeric(10,3), average numeric(10,3), u_y_1 numeric(10,3), u_y_2 numeric(10,3));

-- 数据变更日志、异常日志
create table rz_sjbg (rzid varchar(50) primary key, yhid varchar(50), dwid varchar(50), bm varchar(100), zjid varchar(50), czfs varchar(20), czsm varchar(200),
    sjnr text, czyid varchar(50), czyxm varchar(50), czsj timestamp);
create table rz_excption (rzid serial primary key, czmc varchar(100), ycxx text, ycnr text, czyid varchar(50), czyxm varchar(50), dwid varchar(50), czsj timestamp);

-- Sample data: one region, one unit, one department, one operator with every right on every table.
insert into dm_xtgl_xzdq (dqid, yhid, dqmc, dqfhmc) values ('330100', '1', '杭州市', '浙江省杭州市');
insert into dm_xtgl_dwdm (dwid, yhid, mc, dqid, dqid_xq, gl_jb) values ('3301001', '1', '市妇幼保健院', '330100', '330100', 3);
insert into dm_xtgl_dwdm_bmks (ksid, yhid, dwid, mc) values ('01', '1', '3301001', '儿童保健科');
insert into dm_xtgl_czy (czyid, yhid, dwid, xm, mc, ryid, lxdh) values ('1001', '1', '3301001', '管理员', 'admin', '1001', '');
insert into dm_xtgl_czyqx (yhid, czyid, bm, czfs)
    select '1', '1001', bm, czfs from unnest(array['dm_etzqfz_bjzd_qzlb', 'dm_etzqfz_pcffdm', 'dm_etzqfz_shshnl', 'dm_jbzd_jbdl', 'dm_jtet_bjzd', 'sj_et_jtfs', 'sj_et_slsc', 'sj_et_tzda', 'sj_et_tzsf', 'sj_et_xse', 'sj_et_xxb_hgxdc', 'sj_et_xxb_jbzl', 'sj_et_xxb_scjl', 'sj_et_xxb_sfb', 'sj_et_xxb_yexx', 'sj_et_xxb_zdjl', 'sj_et_xxb_zqs', 'sj_etbj_bb_jbqd', 'sj_etbj_bb_jxgl', 'sj_etbj_bb_slsc', 'sj_etbj_dagljl', 'sj_etbj_gwetz', 'sj_etbj_gweza', 'sj_etbj_gweza_gwys', 'sj_etbj_gweza_sfjl', 'sj_etbj_gweza_zzd', 'sj_etbj_jbzl', 'sj_etbj_jbzl_cx', 'sj_etbj_jkjc', 'sj_etbj_jtet_jstj', 'sj_etbj_jtet_rytj', 'sj_etbj_jtet_tjcx', 'sj_etbj_jtet_tyycx', 'sj_etbj_tjfx_jbqd', 'sj_etbj_yytz', 'sj_etbj_za_gwe', 'sj_etbj_za_gwefz', 'sj_etbj_zcjl', 'sj_etzqfz_ddst', 'sj_etzqfz_ddstmx', 'sj_etzqfz_gesell', 'sj_etzqfz_gjth', 'sj_etzqfz_pcxm', 'sj_etzqfz_rgcy_qzlb', 'sj_etzqfz_rwzc', 'sj_etzqfz_sjxt_exlb', 'sj_etzqfz_smws_jmyyewj', 'sj_etzqfz_smws_smxgwj', 'sj_etzqfz_xwpd_gdz', 'sj_etzqfz_xwpd_sm', 'sj_etzqfz_xxza', 'sj_etzqfz_zlcy_etznfz', 'sj_jtet_bb_jbqdnbb', 'sj_jtet_kb_ettj', 'sj_jtet_tjfx_jbqdb', 'sj_jtet_tjfx_tjbgd', 'sj_jtet_tjfx_tjtjb', 'sj_jtet_xj', 'sj_jtet_yey', 'sj_xsesc_bhgxk', 'sj_xsesc_cxk', 'sj_xsesc_syxk', 'sj_xsesc_xkds', 'sj_xsesc_yxeza', 'sj_ycf_jzjl', 'sj_yyfx_fxbg_zb', 'sj_yyfx_jcdj', 'sj_yyfx_ssdc', 'sj_yyfx_sw']) as bm,
        unnest(array['browse', 'add', 'edit', 'delete', 'print', 'audition', 'total']) as czfs;
