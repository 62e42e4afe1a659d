-- The back end's database (PostgreSQL, through the SQL Server stand-in; load compat.sql first).
-- Tables hold the columns that the models and the SQL of src/ use. Bit columns are smallint.

-- 操作员、权限、单位、地区、科室
create table dm_xtgl_czy (czyid varchar(50) primary key, yhid varchar(50), dwid varchar(50), xm varchar(50), mc varchar(50), ryid varchar(50), lxdh varchar(50), zt smallint default 0);
create table dm_xtgl_czyqx (yhid varchar(50), czyid varchar(50), bm varchar(100), czfs varchar(20));
create table dm_xtgl_dwdm (dwid varchar(50) primary key, yhid varchar(50), mc varchar(100), dqid varchar(20), dqid_xq varchar(20), gl_jb int, xzdqid varchar(20), gl smallint default 0, zt smallint default 0, dm varchar(50), gl_jbmc varchar(50));
create table dm_xtgl_xzdq (dqid varchar(20) primary key, yhid varchar(50), dqmc varchar(100), dqfhmc varchar(200), arrdqid varchar(100), xian varchar(50), xiang varchar(50), cun varchar(50), xzdqid varchar(20), zt smallint default 0, ty smallint default 0);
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


-- 儿童、儿童保健基本资料、基本情况、健康检查、家庭访视、视力筛查、档案管理、个人信息、人员、照片、高危儿台账、转出、异常筛查、托幼体检
create table sj_et_xse (
    etid varchar primary key, yhid varchar, aspf_ch10 smallint, aspf_ch5 smallint, aspf_cs smallint, cc smallint, cfts varchar,
    cjczyid varchar, cjczyxm varchar, cjrq timestamp, csjj varchar, csqk varchar, csqk_ycq timestamp, csqk_zc smallint, csqx varchar,
    csrq timestamp, cszm_bh varchar, cxfl varchar, dwid varchar, ebyy varchar, ebyyid varchar, fmfs varchar, fq_csrq timestamp, fq_nl int,
    fq_sfz_hm varchar, fq_sg numeric, fq_xm varchar, gj varchar, gms smallint, gms_sm varchar, grid varchar, gsd_arrdqid varchar,
    gsd_dqfhmc varchar, gsd_dqid varchar, gsdwid varchar, gsdwmc varchar, gxczyxm varchar, gxrq timestamp, hjfl varchar,
    hkdz_arrdqid varchar, hkdz_dqfhmc varchar, hkdz_dqid varchar, hkdz_mx varchar, jhr varchar, jhr_gx varchar, jhr_sfz_hm varchar,
    jkda_bh varchar, jsjgfl varchar, jsys varchar, jsyy varchar, jsyyid varchar, jtzz_arrdqid varchar, jtzz_dqfhmc varchar,
    jtzz_dqid varchar, jtzz_mx varchar, jzfl varchar, jzs smallint, jzs_hzgx varchar, jzs_sm varchar, last_modified timestamp, lddl varchar,
    lh smallint, lxdh varchar, lxdh_fq varchar, lxdh_mq varchar, mq_csrq timestamp, mq_nl smallint, mq_sfz_hm varchar, mq_sg numeric,
    mq_xm varchar, mz varchar, psf varchar, qxe smallint, sc numeric, sc_fs varchar, scczyxm varchar, scrq timestamp, sfz_hm varchar,
    sfz_lx varchar, sjmc varchar, ts smallint, tz numeric, tz_fs varchar, xb varchar, xm varchar, xsesc smallint, xsesc_sm varchar,
    xx varchar, xx_rh varchar, yc smallint, yq_gw varchar, yq_hb varchar, yz varchar, yz2 smallint, zg_sw smallint, zg_swdd varchar,
    zg_swsj varchar, zg_swsj_f varchar, zg_swsj_s varchar, zg_swyy varchar, zt smallint, zx varchar, hkfl varchar);
create table sj_etbj_jbzl (
    etid varchar primary key, yhid varchar, bjzh varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp, dnsj_yl numeric, dwid varchar,
    fstjsj_pz varchar, fstjsj_yl numeric, gxczyxm varchar, gxrq timestamp, ja smallint, jadw varchar, jarq timestamp, jays varchar,
    jayy varchar, jd smallint, jdrq timestamp, jdys varchar, jdyy varchar, jdyyid varchar, kh varchar, kxxid varchar,
    last_modified timestamp, nl smallint, scczyxm varchar, scrq timestamp, sycmr varchar, sznl varchar, yl smallint, zc smallint,
    zcrq timestamp, zcyy varchar, zt smallint, jdysid varchar, jtzz_dqid varchar, yeyid varchar);
create table sj_et_xse_jbqk (
    etid varchar primary key, yhid varchar, bz varchar, csqx varchar, fq_dw varchar, fq_gj varchar, fq_jb varchar, fq_mz varchar,
    fq_sg numeric, fq_whcd varchar, fq_zy varchar, jbsc_bbtnz smallint, jbsc_jd smallint, jbsc_qtdxb smallint, jbsc_qtdxb_mc varchar,
    jbsc_wjx smallint, jbsc_yx smallint, last_modified timestamp, mq_dw varchar, mq_gj varchar, mq_hkdz_arrdqid varchar,
    mq_hkdz_dqfhmc varchar, mq_hkdz_dqid varchar, mq_jb varchar, mq_mz varchar, mq_sg numeric, mq_whcd varchar, mq_zy varchar, sycmr varchar,
    sycmr_xzsj timestamp, tlsc varchar, xsesw smallint, xsesw_7t smallint, xsesw_sj_f smallint, xsesw_sj_s smallint, xsesw_swdd varchar,
    xsesw_swddfl varchar, xsesw_swsj timestamp, xsesw_yy varchar, yq_hb varchar, yq_jqjh varchar, yq_jzycs varchar, yq_nl int,
    yq_rsfy varchar, yq_xtxjb varchar, yq_yy varchar, zg_sw_djczyxm varchar, zg_sw_djdwmc varchar, zt smallint, csd_dqfhmc varchar, csd_mx varchar);
create table sj_etbj_jkjc (
    tjid varchar primary key, yhid varchar, bi varchar, bjzt varchar, cjczyid varchar, cjrq timestamp, cnl int, ddst_pj varchar,
    dhsf smallint, dhsf_gxr varchar, dhsf_sj timestamp, dwid varchar, etid varchar, ewg varchar, ewg_mx varchar, fb varchar, fb_mx varchar,
    fstjpz varchar, fypg varchar, fypg_mx varchar, fzjc_ddst varchar, fzjc_hxbjs numeric, fzjc_hxbjs_pj varchar, fzjc_hxbyj numeric,
    fzjc_hxbyj_pj varchar, fzjc_wlys_jg varchar, glb_tz varchar, glb_zz varchar, gmd varchar, gmd_jc smallint, gmszq varchar,
    gmszq_yc varchar, grid varchar, gxczyxm varchar, gxrq timestamp, hb_fx smallint, hb_fx_cs smallint, hb_fy smallint, hb_fy_cs smallint,
    hb_qt smallint, hb_qt_mx varchar, hb_w smallint, hb_ws smallint, hb_ws_cs smallint, hwhd numeric, hyjc_vd numeric, hyjc_vd_jg varchar,
    hyjc_wlys smallint, jb varchar, jb_pd varchar, jb_qt_mx varchar, jb_xz varchar, jbbk varchar, jbsj varchar, jcdwid varchar,
    jcdwmc varchar, jcjg varchar, jcys varchar, jcysid varchar, jqid varchar, kgjsc_yc varchar, kq varchar, kq_mx varchar,
    last_modified timestamp, lrczyid varchar, lrczyxm varchar, lrdwid varchar, lrdwmc varchar, ms varchar, ms_qt varchar, nl smallint,
    nl_jztl_sznl varchar, pf varchar, pf_mx varchar, qb_mx varchar, qc smallint, qd_pd varchar, qd_qt smallint, qd_qt_mx varchar,
    qd_xz varchar, qdsj varchar, qt varchar, qx varchar, qx_dx1 numeric, qx_dx2 numeric, rq timestamp, sc numeric, sc_bfpj1 varchar,
    sc_bfpj2 varchar, sc_lcpj1 varchar, sc_lcpj2 varchar, sc_lcpj6 varchar, scczyid varchar, scczyxm varchar, scrq timestamp,
    sgtz_lcpj1 varchar, sgtz_lcpj2 varchar, sgtz_lcpj6 varchar, sjxt_20x smallint, sl varchar, sz varchar, sz_mx varchar, sznl varchar,
    tgfypj varchar, tj_bt varchar, tj_fei varchar, tj_lb varchar, tj_pi varchar, tj_xin varchar, tj_yybl_pj varchar, tl_y varchar,
    tl_z varchar, tsjc_sjxt varchar, tw numeric, tw_pj varchar, tz numeric, tz_bfpj1 varchar, tz_bfpj2 varchar, tz_lcpj1 varchar,
    tz_lcpj2 varchar, tz_lcpj6 varchar, wg_sl_you numeric, wg_sl_zuo numeric, wssd int, wyfs varchar, xf varchar, xf_yc_mx varchar,
    xinqi varchar, xss smallint, xss_pj varchar, xtxkgjsc varchar, yan_btt varchar, yl int, ys smallint, ysyj varchar, yszd varchar,
    ywg varchar, ywg_mx varchar, yyrq timestamp, yyys varchar, zdlr varchar, zt smallint, zz varchar, zz_jgks varchar, zz_yy varchar, jb_qt smallint);
create table sj_et_jtfs (
    sjid varchar primary key, yhid varchar, aspf_bx smallint, bi varchar, bi_yc varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp,
    cncs smallint, cnl int, csqk_cq smallint, csqk_pgc smallint, csqk_qt smallint, csqk_qt_mx varchar, csqk_sc smallint, csqk_sdt smallint,
    csqk_tw smallint, csqk_tx smallint, csts smallint, db varchar, dbcs smallint, dwid varchar, etid varchar, ewg varchar, ewg_yc varchar,
    fbcz varchar, fbcz_yc varchar, fsdwid varchar, fsdwmc varchar, fsfs_dm varchar, fsfs_mc varchar, fsjg varchar, fsrq timestamp,
    fsys varchar, gm varchar, gm_yc varchar, grid varchar, gsd_arrdqid varchar, gsd_dqfhmc varchar, gsd_dqid varchar, gsdwid varchar,
    gsdwmc varchar, gxczyxm varchar, gxrq timestamp, hd_mb smallint, hd_qg smallint, hd_souz smallint, hd_sz smallint, hd_w smallint,
    hkdz_arrdqid varchar, hkdz_dqfhmc varchar, hkdz_dqid varchar, hxpl int, jbbk varchar, jbbk_yc varchar, jbsc varchar, jd varchar,
    jd_yc varchar, jtzz_arrdqid varchar, jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar, jw_jtfs_ysc smallint, jz varchar,
    jz_yc varchar, kq varchar, kq_yc varchar, last_modified timestamp, lrdwid varchar, lrdwmc varchar, lrys varchar, ml int, ms varchar,
    ms_qt varchar, ot varchar, ph varchar, ph_yc varchar, qx varchar, qx_dx varchar, qx_dx1 numeric, qx_dx2 numeric, qx_qt varchar,
    sc numeric, sc_lcpj1 varchar, sc_lcpj2 varchar, sc_lcpj6 varchar, scczyid varchar, scczyxm varchar, scrq timestamp, sgtz_lcpj1 varchar,
    sgtz_lcpj2 varchar, sgtz_lcpj6 varchar, szhdd varchar, szhdd_yc varchar, tlsc varchar, touw numeric, touw_pj varchar, tw numeric,
    tz numeric, tz_lcpj1 varchar, tz_lcpj2 varchar, tz_lcpj6 varchar, wszq varchar, wszq_yc varchar, wyfs varchar, xinfei varchar,
    xinfei_yc varchar, xiong varchar, xiong_yc varchar, yqhb_qt smallint, yqhb_qt_mx varchar, yqhb_rgz smallint, yqhb_tnb smallint,
    yqhb_w smallint, ywg varchar, ywg_yc varchar, yy_dd varchar, yy_rq timestamp, yy_xinq varchar, yy_ys varchar, zd varchar, zt smallint,
    zz varchar, zz_jgks varchar, zz_yy varchar);
create table sj_et_slsc (
    scid varchar primary key, yhid varchar, bzfw smallint, cjczy varchar, cjczyxm varchar, cjjqid varchar, cjrq timestamp, dwid varchar,
    dyb varchar, dybid varchar, dyzz_y varchar, dyzz_y_yc varchar, dyzz_z varchar, dyzz_z_yc varchar, etid varchar, gm_y varchar,
    gm_y_yc varchar, gm_z varchar, gm_z_yc varchar, gxczy varchar, gxczyxm varchar, gxrq timestamp, gzfy varchar, gzfy_y varchar,
    gzfy_y_yc varchar, gzfy_yc varchar, hgfs_y varchar, hgfs_y_yc varchar, hgfs_z varchar, hgfs_z_yc varchar, hqsy varchar, hqsy_yc varchar,
    jcjg varchar, jcys varchar, jiaom varchar, jiaom_y varchar, jiaom_y_yc varchar, jiaom_yc varchar, jkzd varchar, jm varchar, jm_y varchar,
    jm_y_yc varchar, jm_yc varchar, jqid varchar, last_modified timestamp, lccl varchar, lccl_mx varchar, nl smallint, pc smallint,
    pc_mc varchar, qgsc_jl varchar, qgsc_se_y numeric, qgsc_se_z numeric, qgsc_y varchar, qgsc_y_yc varchar, qgsc_ya numeric,
    qgsc_yc numeric, qgsc_ys numeric, qgsc_z varchar, qgsc_z_yc varchar, qgsc_za numeric, qgsc_zc numeric, qgsc_zd varchar, qgsc_zs numeric,
    rq timestamp, scczy varchar, scczyid varchar, scczyxm varchar, scrq timestamp, sjmc varchar, sl_ff varchar, sl_sm varchar, sl_y numeric,
    sl_y_jg varchar, sl_y_yc varchar, sl_z numeric, sl_z_jg varchar, sl_z_yc varchar, sljg_js smallint, sljg_lh smallint, sljg_zc smallint,
    smfs varchar, smfs_yc varchar, swmjy varchar, swmjy_yc varchar, swxw varchar, swxw_yc varchar, sznl varchar, tk varchar, tk_y varchar,
    tk_y_yc varchar, tk_yc varchar, xxcjfs varchar, yanl varchar, yanl_y varchar, yanl_y_yc varchar, yanl_yc varchar, ybgw_gngr varchar,
    ybgw_gngr_yc varchar, ybgw_icu varchar, ybgw_icu_yc varchar, ybgw_lmjx varchar, ybgw_lmjx_yc varchar, ybgw_ybjzs varchar,
    ybgw_ybjzs_yc varchar, ybgw_ybqk varchar, ybgw_ybqk_yc varchar, ybgw_zc varchar, ybgw_zc_yc varchar, yl smallint, yq_y varchar,
    yq_y_yc varchar, yq_z varchar, yq_z_yc varchar, yqyd varchar, yqyd_yc varchar, yszd varchar, ywjc varchar, ywjc_yc varchar, yzz smallint,
    zdjg varchar, zdjg_mx varchar, zt smallint, ztqk varchar, zz varchar, zz_fid varchar, zz_jg varchar, zz_ks varchar, zz_qxczy varchar,
    zz_qxsj timestamp, zz_qxzz smallint, zz_yy varchar, zz_zcsj timestamp, zz_zcys varchar, zz_zrjgid varchar, zz_zrjgmc varchar);
create table sj_etbj_dagljl (
    sjid varchar primary key, yhid varchar, bz varchar, dwid varchar, etid varchar, jj smallint, jjdwid varchar, jjdwmc varchar,
    jjrq timestamp, jjys varchar, js smallint, jsdwid varchar, jsdwmc varchar, jsrq timestamp, jsys varchar, lb varchar, lbmc varchar,
    qx smallint, wb smallint, zcdwid varchar, zcdwmc varchar, zcrq timestamp, zcys varchar, zcyy varchar, zdyy varchar, zh_ebyy varchar,
    zh_ebyyid varchar, zh_gsd_arrdqid varchar, zh_gsd_dqfhmc varchar, zh_gsd_dqid varchar, zh_gsdwid varchar, zh_gsdwmc varchar,
    zh_hkdz_arrdqid varchar, zh_hkdz_dqfhmc varchar, zh_hkdz_dqid varchar, zh_hkdz_mx varchar, zh_jtzz_arrdqid varchar,
    zh_jtzz_dqfhmc varchar, zh_jtzz_dqid varchar, zh_jtzz_mx varchar, zq_ebyy varchar, zq_ebyyid varchar, zq_gsd_arrdqid varchar,
    zq_gsd_dqfhmc varchar, zq_gsd_dqid varchar, zq_gsdwid varchar, zq_gsdwmc varchar, zq_hkdz_arrdqid varchar, zq_hkdz_dqfhmc varchar,
    zq_hkdz_dqid varchar, zq_hkdz_mx varchar, zq_jtzz_arrdqid varchar, zq_jtzz_dqfhmc varchar, zq_jtzz_dqid varchar, zq_jtzz_mx varchar,
    zrdwid varchar, zrdwmc varchar, zt smallint);
create table sj_fybj_grxx (
    grid varchar primary key, yhid varchar, bz varchar, csrq timestamp, gj varchar, hkdz_arrdqid varchar, hkdz_dqfhmc varchar,
    hkdz_dqid varchar, hkdz_mx varchar, jtzz_arrdqid varchar, jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar,
    last_modified timestamp, mz varchar, sfz_hm varchar, sfz_lx varchar, whcd varchar, xb varchar, xm varchar, zt smallint);
create table dm_xtgl_dwdm_ry (
    ryid varchar primary key, yhid varchar, xm varchar, dwid varchar, zt smallint default 0);
create table sj_photo_img (
    dybid varchar, yhid varchar, dyb varchar, httpurl varchar, imgbase varchar, last_modified timestamp, zt smallint);
create table sj_etbj_gwetz (
    sjid varchar primary key, yhid varchar, bh varchar, dwid varchar, etid varchar, glys varchar, gsdwid varchar, gwezaid varchar,
    hkdz_dqfhmc varchar, hkdz_dqid varchar, hkdz_mx varchar, hklb varchar, ja smallint, jarq timestamp, jayy varchar, js smallint,
    jsczyxm varchar, jssj timestamp, jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar, nf int, rysj timestamp, sd smallint,
    sdczyjb int, sdczyxm varchar, sdsj timestamp, yey smallint, yeyid varchar, yeymc varchar, zc smallint, zhg varchar, zt smallint);
create table sj_etbj_zcjl (
    zcjlid varchar primary key, yhid varchar, dwid varchar, dyb varchar, etid varchar, last_modified timestamp, zc_arrdqid varchar,
    zc_dqfhmc varchar, zc_dqid varchar, zcrq timestamp, zcys varchar, zcysid varchar, zcyy varchar, zt smallint);
create table sj_fnbj_ycs_al (
    sjid varchar primary key, yhid varchar, bbh timestamp, cc smallint, cjczyid varchar, cjczyxm varchar, cjrq timestamp, dwid varchar,
    dyb varchar, dybid varchar, grid varchar, gxcjczyxm varchar, last_modified timestamp, pgc smallint, qc_fmfs varchar, qc_fmrq varchar,
    qc_rszzfs varchar, qc_rszzrq varchar, qtycycs varchar, qxe smallint, rglc smallint, rsbfz varchar, rshbz varchar, sc smallint,
    sjmc varchar, sjsj timestamp, st smallint, tb_ysc smallint, yc smallint, ydzc smallint, zc smallint, zqyc smallint, zrc smallint,
    zrlc smallint, zt smallint);
create table sj_jtet_kb_ettj (
    sjid varchar primary key, yhid varchar, bbh timestamp, bj smallint, bjbm varchar, bjid varchar, bjlb varchar, bjlx varchar, bjmc varchar,
    bjxh varchar, bjzd varchar, bt varchar, bt_yc varchar, bxhj smallint, cjrq timestamp, csrq timestamp, cxfl varchar, dwid varchar,
    etid varchar, fypg varchar, fypg_mx varchar, fzjc_basajszym numeric, fzjc_basajszym_pj varchar, fzjc_xcg_hxbjs numeric,
    fzjc_xcg_hxbjs_pj varchar, fzjc_xcg_hxbyj numeric, fzjc_xcg_hxbyj_pj varchar, gai numeric, gai_pj varchar, glb_tz varchar, gms varchar,
    gwe smallint, gwe_laczy varchar, gwe_lasj timestamp, hb_fx smallint, hb_fx_cs smallint, hb_fy smallint, hb_fy_cs smallint,
    hb_qt smallint, hb_qt_mx varchar, hb_w smallint, hb_ws smallint, hb_ws_cs smallint, hwhd numeric, hyjc_qt smallint, hyjc_qt_mx varchar,
    jb_pd varchar, jb_qt smallint, jb_qt_mx varchar, jb_xz varchar, jbbk varchar, jbbk_mx varchar, jbsj varchar, jcdwid varchar,
    jcdwmc varchar, jcjg varchar, jcys_zj varchar, jj varchar, jqid varchar, jws varchar, jzsz varchar, jzsz_yc varchar,
    last_modified timestamp, lddl varchar, lrr varchar, mei numeric, mei_pj varchar, ms varchar, ms_qt varchar, nf varchar, nk_fb varchar,
    nk_fb_yc varchar, nk_fei varchar, nk_gp varchar, nk_tl varchar, nk_xf varchar, nk_xing varchar, nk_xk varchar, nl smallint, pf varchar,
    pf_yc varchar, qc smallint, qd_pd varchar, qd_qt smallint, qd_qt_mx varchar, qd_xz varchar, qdsj varchar, sc numeric, sc_lcpj1 varchar,
    sc_lcpj2 varchar, sc_lcpj6 varchar, sgtz_lcpj1 varchar, sgtz_lcpj2 varchar, sgtz_lcpj6 varchar, sznl varchar, tgfypj varchar,
    tgjc_qt varchar, tie numeric, tie_pj varchar, tjlb varchar, tjrq timestamp, tong numeric, tong_pj varchar, tz numeric, tz_lcpj1 varchar,
    tz_lcpj2 varchar, tz_lcpj6 varchar, wg_bi varchar, wg_bi_yc varchar, wg_er_ewg varchar, wg_er_tlsc varchar, wg_er_you varchar,
    wg_er_zuo varchar, wg_kq_ys smallint, wg_yan_sl_you numeric, wg_yan_sl_zuo numeric, wg_yan_slsc varchar, wg_yan_you varchar,
    wg_yan_ywg varchar, wg_yan_zuo varchar, wg_yanbtt varchar, wszq varchar, xb varchar, xing numeric, xing_pj varchar, xinqi varchar,
    xm varchar, xq varchar, xqcdz numeric, xqcdz_pj varchar, xss int, xss_pj varchar, yey_cun varchar, yey_dqid varchar, yey_xian varchar,
    yey_xiang varchar, yeyid varchar, yeymc varchar, ygbmkt varchar, ygbmkt_pj varchar, ygbmky varchar, ygbmky_pj varchar, yl smallint,
    ysjl varchar, yyrq timestamp, zdlr varchar, zt smallint, zz varchar, zz_jgks varchar, zz_yy varchar, hyjc_vd_jg varchar);

-- 台账档案 (ledger of managed children). ChildHealthHandler.ChildSearch:630, ChildHealthHandler.HomeVisits:387, ChildHealthHandler.LedgerSupervision:122, ChildHealthHandler.DuplicateChecks:285-290/329/535-547/552-573/659-663,
-- ChildHealthHandler.ExamSearchFilters:79/83. No key column is used in scope.
create table sj_et_tzda (
    etid varchar not null, yhid varchar, bh int, bxian smallint, csqx smallint, dwid varchar, gsdwid varchar,
    hc smallint, hkdz_dqfhmc varchar, hkdz_dqid varchar, hkdz_mx varchar, hklb varchar, ja smallint default 0,
    jarq timestamp, jayy varchar, jkda_jdrq timestamp, jkdabh smallint, lrgldwmc varchar, lrglrq timestamp,
    lset smallint, ly varchar, lydm varchar, lywyfs varchar, nf int, sd smallint, sdczyid varchar, sdczyjb int,
    sdsj timestamp, xs_bbtnz smallint, xs_jd smallint, xs_qt smallint, xs_tlsc smallint, xsefs varchar,
    xsepsf smallint, zc smallint default 0, zg_etsw smallint, zg_xsesw smallint, zg_xsesw_7t smallint, zrys varchar,
    zt smallint default 0);

-- 集体儿童 学籍 (kindergarten enrolment). ChildHealthHandler.ChildSearch:626/630
create table sj_jtet_xj (
    xjid varchar(50) primary key, yhid varchar(50), bbh timestamp, bjid varchar, bjxh varchar(20), cjczyxm varchar,
    cjrq timestamp, dwid varchar(50), etid varchar(50), jhr varchar, jhr_gx varchar, jhr_lxdh varchar(50), jj varchar,
    last_modified timestamp, nf varchar, nl smallint, rblx varchar, rbsj timestamp, rylx varchar, rysj timestamp, xb varchar,
    xm varchar, xq varchar, zc smallint default 0, zcczyxm varchar, zcsj timestamp, zcyy varchar, zt smallint default 0);

-- 卡信息 (joined on grid). ChildHealthHandler.LedgerSupervision:528-529, ChildHealthHandler.DuplicateChecks:56-58 (kxx.fkrq compared with dates at ChildHealthHandler.DuplicateChecks:36/41)
create table sj_ty_kxx (
    kxxid varchar(50) primary key, yhid varchar(50), dwid varchar(50), grid varchar(50),
    kh varchar(50), fkdwmc varchar(100), fkrq timestamp, fkr varchar(50),
    zt smallint default 0);


-- 幼儿园. Only its alias "yey" appears: ChildHealthHandler.ExamSearchFilters:187 "yey.gsdwid_zxxx" (the join is built by a caller outside the
-- scope; yeyid as its key is a guess from sj_jtet_kb_ettj.yeyid).
create table sj_jtet_yey (
    yeyid varchar primary key, yhid varchar, bans smallint, bjsmj numeric, bjssbqq smallint, bjys_jz smallint,
    bjys_zz smallint, bm varchar, cjczyid varchar, cjczyxm varchar, cjfl varchar, dwid varchar, frdb varchar,
    gsd_arrdqid varchar, gsd_dqfhmc varchar, gsd_dqid varchar, gsdwid_wsfwzx varchar, gsdwid_zxxx varchar,
    gszxxx varchar, gxczyxm varchar, gxrq timestamp, jb varchar, jbqk_lb varchar, ksbj varchar,
    last_modified timestamp, lxdh varchar, lxr varchar, mc varchar, mc_jc varchar, nf varchar, pjnl smallint,
    pybm varchar, rs_bjy int, rs_byy smallint, rs_csy smallint, rs_js smallint, rs_qt smallint, rs_sgz int,
    rs_whcd_bk smallint, rs_whcd_cz smallint, rs_whcd_dz smallint, rs_whcd_gz smallint, rs_yz smallint,
    rs_zgzs smallint, sj varchar, sqtb int, ty smallint, wsbjhgdw smallint, wsbjtzs smallint, wsbjzdjq smallint,
    xdz_arrdqid varchar, xdz_dqfhmc varchar, xdz_dqid varchar, xz varchar, yygl_dlss smallint, yygl_ssdcfx smallint,
    zt smallint default 0, zyet_02 int, zyet_23 int, zyet_34 int, zyet_45 int, zyet_56 int, zyet_6 int, zyet_zs int,
    zzjgdm varchar,
    dz varchar, bjys_xm varchar, bjys_xb varchar, bjys_gznx varchar, bjys_sgpxsj varchar, bjys_zc varchar,
    bjy_xm varchar, bjy_xb varchar, bjy_gznx varchar, bjy_sgpxsj varchar, bjy_zc varchar,
    rs_byy_sgpxz int, rs_csy_sgpxz int,
    jbqk_bjry_bjys_pxzwgq int, jbqk_bjry_bjys_pxzgq int, jbqk_bjry_bjys_wpx int,
    jbqk_bjry_bjy_pxzwgq int, jbqk_bjry_bjy_pxzgq int, jbqk_bjry_bjy_wpx int);

-- fun_sznl(出生日期, 日期, 类型) -> 实足年龄 text. Called once: ChildHealthHandler.ChildSearch:626 "fun_sznl(xse.csrq,getdate(),'2') as sznl".
-- Same rule as BusinessLogic.ChildBasicBusiness.SZNL: whole months (one less when the day of month is not reached),
-- then the days after adding them; "X岁" only when X>0, "Y个月" only when Y>0, "Z天" when Z>0 or no whole month.
-- The third argument's meaning is unknown (only '2' is passed); it is accepted and ignored.
create or replace function fun_sznl(csrq timestamp, rq timestamp, lx varchar default '1') returns varchar
language plpgsql immutable as $$
declare
    b date := csrq::date;
    e date := rq::date;
    m int;
    d int;
begin
    if b is null or e is null then return null; end if;
    m := (extract(year from e)::int - extract(year from b)::int) * 12 + extract(month from e)::int - extract(month from b)::int
         - case when extract(day from e) < extract(day from b) then 1 else 0 end;
    if m < 0 then m := 0; end if;
    d := e - (b + make_interval(months => m))::date;
    return case when m / 12 > 0 then (m / 12)::text || '岁' else '' end
        || case when m % 12 > 0 then (m % 12)::text || '个月' else '' end
        || case when d > 0 or m = 0 then d::text || '天' else '' end;
end $$;

-- The three search views of SearchChildren (ChildHealthHandler.ChildSearch:17-667). All three are read as "select * from VIEW where 1=1
-- <strbWhere> order by <sortName|csrq> <dir>" (key etid), and strbWhere carries the SAME shared filters
-- (ChildHealthHandler.ChildSearch:80-314, 637-640) whichever of lx=skcx/fhcx/zhskcx (vw_et_jbzl), xsecx (vw_et_xse) or zdcx (vw_et_zdcx)
-- is chosen, so each view exposes the shared filter columns:
--   etid cszm_bh kh sfz_hm xm xb jdrq csrq gsd_dqid gl_jb gljb tzgl fmfs hkdz_dqid jtzz_dqid mq_hkdz_dqid hklb
--   mq_xm fq_xm jdysid ja zc nl jddwid gsdwid jsyyid jdd_dqid
-- Types follow the comparisons: like/= text, jdrq/csrq timestamps (>= '...' and datediff), nl number,
-- gl_jb/gljb int (gl_jb>=6, gljb<=9).
-- ja and zc are compared with request text ("ja = '<value>'", ChildHealthHandler.ChildSearch:253/260); the labels used elsewhere for the
-- same fields are 已结案/未结案 and 已转出/未转出 (ChildHealthHandler.ChildSearch:577-584), so they are exposed as those labels (a smallint
-- would make PostgreSQL reject any non-numeric value). gljb is the same value as gl_jb (the code uses both names,
-- ChildHealthHandler.ChildSearch:159 and ChildHealthHandler.ChildSearch:162). jddwid = 建档单位 = jbzl.jdyyid (the wjdetcx twin maps the same request field to
-- jbzl.jdyyid, ChildHealthHandler.ChildSearch:596); jdd_dqid = jbzl.jtzz_dqid for the same reason (ChildHealthHandler.ChildSearch:620). hklb = xse.hjfl (户籍分类;
-- a guess). tzgl = 已管理/未管理 by whether an active sj_et_tzda row exists (ChildHealthHandler.ChildSearch:175-178, twin ChildHealthHandler.ChildSearch:479-480).

-- vw_et_jbzl: children with a filed record (建档), as in the wjdetcx twin join (ChildHealthHandler.ChildSearch:630: zt=0 both, jd=1).
-- jdnl, sznl, jdys, jdyy are not filtered on; they are the display columns that the wjdetcx twin adds
-- (ChildHealthHandler.ChildSearch:626) and can be dropped if only the filter columns are wanted.
create view vw_et_jbzl as
select xse.etid, xse.cszm_bh, jbzl.kh, xse.sfz_hm, xse.xm, xse.xb, jbzl.jdrq, xse.csrq,
       xse.gsd_dqid, gsdw.gl_jb, gsdw.gl_jb as gljb,
       case when exists (select 1 from sj_et_tzda tzda where tzda.etid = xse.etid and tzda.zt = 0) then '已管理' else '未管理' end as tzgl,
       xse.fmfs, xse.hkdz_dqid, xse.jtzz_dqid, jbqk.mq_hkdz_dqid, xse.hjfl as hklb, xse.mq_xm, xse.fq_xm, jbzl.jdysid,
       case when jbzl.ja = 1 then '已结案' else '未结案' end as ja,
       case when jbzl.zc = 1 then '已转出' else '未转出' end as zc,
       jbzl.nl, jbzl.jdyyid as jddwid, xse.gsdwid, xse.jsyyid, jbzl.jtzz_dqid as jdd_dqid,
       jbzl.sznl as jdnl, fun_sznl(xse.csrq, localtimestamp, '2') as sznl, jbzl.jdys, jbzl.jdyy
from sj_et_xse xse
inner join sj_etbj_jbzl jbzl on jbzl.etid = xse.etid and jbzl.zt = 0 and jbzl.jd = 1
left join sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt = 0
left join dm_xtgl_dwdm gsdw on gsdw.dwid = xse.gsdwid
where xse.zt = 0;

-- vw_et_xse (lx=xsecx, 新生儿): every active child, filed or not (left join), plus
--   day : 日龄, "day >= 42" (ChildHealthHandler.ChildSearch:370); days from csrq to today, as datediff(day, csrq, getdate()) at ChildHealthHandler.LedgerSupervision:389
--   jsyyid : also "jsyyid like" (ChildHealthHandler.ChildSearch:364)
create view vw_et_xse as
select xse.etid, xse.cszm_bh, jbzl.kh, xse.sfz_hm, xse.xm, xse.xb, jbzl.jdrq, xse.csrq,
       xse.gsd_dqid, gsdw.gl_jb, gsdw.gl_jb as gljb,
       case when exists (select 1 from sj_et_tzda tzda where tzda.etid = xse.etid and tzda.zt = 0) then '已管理' else '未管理' end as tzgl,
       xse.fmfs, xse.hkdz_dqid, xse.jtzz_dqid, jbqk.mq_hkdz_dqid, xse.hjfl as hklb, xse.mq_xm, xse.fq_xm, jbzl.jdysid,
       case when jbzl.ja = 1 then '已结案' else '未结案' end as ja,
       case when jbzl.zc = 1 then '已转出' else '未转出' end as zc,
       jbzl.nl, jbzl.jdyyid as jddwid, xse.gsdwid, xse.jsyyid, jbzl.jtzz_dqid as jdd_dqid,
       current_date - xse.csrq::date as day
from sj_et_xse xse
left join sj_etbj_jbzl jbzl on jbzl.etid = xse.etid and jbzl.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt = 0
left join dm_xtgl_dwdm gsdw on gsdw.dwid = xse.gsdwid
where xse.zt = 0;

-- vw_et_zdcx (lx=zdcx): "zd" is 转档 (file transfer), not 诊断: its own filters are the sj_etbj_dagljl columns
-- zdyy zcrq zq_gsd_dqid zq_gsdwid zh_gsd_dqid zh_gsdwid (ChildHealthHandler.ChildSearch:376-408). One row per active transfer record.
-- sjid is not filtered on; it is the key zdjlInit (ChildHealthHandler.ClosureAndTransfers:26/69) reads a transfer record by.
create view vw_et_zdcx as
select xse.etid, xse.cszm_bh, jbzl.kh, xse.sfz_hm, xse.xm, xse.xb, jbzl.jdrq, xse.csrq,
       xse.gsd_dqid, gsdw.gl_jb, gsdw.gl_jb as gljb,
       case when exists (select 1 from sj_et_tzda tzda where tzda.etid = xse.etid and tzda.zt = 0) then '已管理' else '未管理' end as tzgl,
       xse.fmfs, xse.hkdz_dqid, xse.jtzz_dqid, jbqk.mq_hkdz_dqid, xse.hjfl as hklb, xse.mq_xm, xse.fq_xm, jbzl.jdysid,
       case when jbzl.ja = 1 then '已结案' else '未结案' end as ja,
       case when jbzl.zc = 1 then '已转出' else '未转出' end as zc,
       jbzl.nl, jbzl.jdyyid as jddwid, xse.gsdwid, xse.jsyyid, jbzl.jtzz_dqid as jdd_dqid,
       zd.sjid, zd.zdyy, zd.zcrq, zd.zq_gsd_dqid, zd.zq_gsdwid, zd.zh_gsd_dqid, zd.zh_gsdwid
from sj_etbj_dagljl zd
inner join sj_et_xse xse on xse.etid = zd.etid and xse.zt = 0
left join sj_etbj_jbzl jbzl on jbzl.etid = xse.etid and jbzl.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt = 0
left join dm_xtgl_dwdm gsdw on gsdw.dwid = xse.gsdwid
where zd.zt = 0;

-- registrations of the outpatient worktable (门诊工作台), js: settled
create table sj_mz_ghdj (patientid varchar(50), xm varchar(50), xb varchar(10), jzkh varchar(50), jzid varchar(50),
    mz varchar(20), sfz_hm varchar(50), nl varchar(20), lxdh varchar(50), csrq timestamp, gj varchar(50),
    ghrq timestamp, ghksmc varchar(100), ghys varchar(50), js smallint default 0);

-- 体检膳食状态、高危儿专案及其高危因素、就诊记录、医嘱记录
create table sj_etbj_tj_wyzt (
    tjid varchar primary key, yhid varchar, cai varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp, dan varchar, dwid varchar,
    dzp varchar, etid varchar, gan varchar, gxczyxm varchar, gxrq timestamp, jqid varchar, last_modified timestamp, mr varchar, nn varchar,
    qtsm varchar, rou varchar, scczyid varchar, scczyxm varchar, scrq timestamp, sctx varchar, sg varchar, tshhw varchar, ygy varchar,
    zt smallint, yu varchar, qt varchar);
create table sj_etbj_gweza (
    gwezaid varchar primary key, yhid varchar, bz varchar, cjczyxm varchar, cjrq timestamp, clcs varchar, dqgljb int, dqgljgid varchar,
    dqgljgmc varchar, dwid varchar, dyb varchar, dybid varchar, etid varchar, glys varchar, gwlb varchar, gxczyxm varchar, gxrq timestamp,
    ja smallint, jadwmc varchar, jarq timestamp, jays varchar, jayy varchar, jddwid varchar, jddwmc varchar, jdrq timestamp, jdys varchar,
    last_modified timestamp, lrr varchar, ly varchar, nl smallint, old_gljb int, old_gljgid varchar, sznl varchar, wyfs varchar,
    xxb smallint, xxb_jdczyxm varchar, xxb_jdrq timestamp, yl int, zabh varchar, zdpd smallint, zg smallint, zgdwmc varchar, zgrq timestamp,
    zgys varchar, zgyy varchar, zhg varchar, zhg_qt varchar, zt smallint, zygwe_bjlb varchar, zygwe_bjmc varchar, zygwe_dyb varchar,
    zygwe_dybid varchar, zygwe_jj varchar, zygwe_la smallint, zygwe_laczy varchar, zygwe_ladwid varchar, zygwe_ladwmc varchar,
    zygwe_lasj timestamp, zygwe_nf varchar, zygwe_qxlaczy varchar, zygwe_qxlasj timestamp, zygwe_yeyid varchar, zygwe_yeymc varchar);
create table sj_etbj_gweza_gwys (
    sjid varchar primary key, yhid varchar, bz varchar, dwid varchar, dyb varchar, dybid varchar, fxdwid varchar, fxdwmc varchar,
    fxsj timestamp, fxys varchar, gwezaid varchar, gwys varchar, gwys_mx varchar, ja smallint, jadwid varchar, jadwmc varchar,
    jarq timestamp, jays varchar, jayy varchar, last_modified timestamp, ly varchar, scczyid varchar, scczyxm varchar, scrq timestamp,
    xh smallint, yslb varchar, zdlbdm varchar, zhg varchar, zt smallint);
create table sj_fybj_jzjl (
    jzid varchar primary key, yhid varchar, bssm varchar, cbzd varchar, daid varchar, dwid varchar, dyb varchar, dybid varchar, ghid varchar,
    grid varchar, jzdh varchar, jzkh varchar, jzksid varchar, jzksmc varchar, jzlb varchar, jzrq timestamp, jzys varchar, jzysid varchar,
    jzyy varchar, jzyyid varchar, last_modified timestamp, mkid varchar, patientid varchar, process varchar, wxcf smallint, wxyz smallint,
    zdjl varchar, zdksid varchar, zdysid varchar, zssm varchar, zt smallint);
create table sj_fybj_yzjl (
    yzjlid varchar primary key, yhid varchar, jzid varchar, yzid varchar, xh int, last_modified timestamp, process varchar, zt smallint);

-- 生长标准 (WHO2006 curves). Columns: ChildHealthHandler.CheckupList:337-415, ChildHealthHandler.CheckupPrints:76-89/352-354, ChildHealthHandler.ComprehensiveQuery:158/185/209/239-241.
-- The joins with sj_etbj_jkjc use et_3..et3, pjz unqualified, and tz/sc/tw/etid unqualified too, so these
-- tables must NOT get columns named tz, sc, tw, etid, rq or zt (zt would make ".. where jkjc.zt=0" fine but
-- an unqualified zt ambiguous; none is used).
create table bz_et_nlsg (   -- 年龄-身高(身长)
    dl varchar(20), xb varchar(10), yl int,
    et_3 numeric(10,3), et_2 numeric(10,3), et_1 numeric(10,3), pjz numeric(10,3),
    et1 numeric(10,3), et2 numeric(10,3), et3 numeric(10,3),
    primary key (dl, xb, yl));
create table bz_et_nltz (   -- 年龄-体重
    dl varchar(20), xb varchar(10), yl int,
    et_3 numeric(10,3), et_2 numeric(10,3), et_1 numeric(10,3), pjz numeric(10,3),
    et1 numeric(10,3), et2 numeric(10,3), et3 numeric(10,3),
    primary key (dl, xb, yl));
create table bz_et_sgtz (   -- 身高-体重; matched on exact height: sgtz.sg = jkjc.sc (ChildHealthHandler.CheckupList:398), sg='..' (ChildHealthHandler.CheckupPrints:354)
    dl varchar(20), xb varchar(10), sg numeric(6,1),
    et_3 numeric(10,3), et_2 numeric(10,3), et_1 numeric(10,3), pjz numeric(10,3),
    et1 numeric(10,3), et2 numeric(10,3), et3 numeric(10,3),
    primary key (dl, xb, sg));
create table bz_et_nltw (   -- 年龄-头围; ChildHealthHandler.ComprehensiveQuery:240 max(yl) where yl<=n
    dl varchar(20), xb varchar(10), yl int,
    et_3 numeric(10,3), et_2 numeric(10,3), et_1 numeric(10,3), pjz numeric(10,3),
    et1 numeric(10,3), et2 numeric(10,3), et3 numeric(10,3),
    primary key (dl, xb, yl));

-- 保健指导 by age in months: ChildHealthHandler.CheckupPrints:482 "select szfy,zltlpy,hlwy,zltlfy,ylyd from bz_et_bjzs where qsyl<=N and zzyl>=N".
create table bz_et_bjzs (
    bjzsid varchar(50) primary key,
    qsyl int,                  -- 起始月龄
    zzyl int,                  -- 终止月龄
    szfy text,                 -- 生长发育
    zltlpy text,               -- 智力/体格 (ChildHealthHandler.CheckupPrints:488/490)
    hlwy text,                 -- 护理喂养
    zltlfy text,
    ylyd text);                -- 营养/运动

-- 视力筛查 批次定义: ChildHealthHandler.CheckupReadDelete:74 "select pc from bz_et_slsc_pcdy where pcmc='..' and zt=0 and ty=0";
-- pc is read with Convert.ToByte.
create table bz_et_slsc_pcdy (
    pcid varchar(50) primary key,
    pc smallint,               -- 批次号 (0-255)
    pcmc varchar(100),         -- 批次名称 (= sj_et_slsc.pc_mc)
    ty smallint default 0,     -- 停用
    zt smallint default 0);

-- 保健指导 topics (动作/语言/环境/膳食/护理): ChildHealthHandler.GrowthEvaluation:91-103
-- "select bzzdid,bzzdmxid+'_dz' as id,xh,zd,sm,'动作方面' as lb from bz_et_bzzd_dz where 1=1 and sm ='..' or sm='..'
--  union all ... order by lb,xh asc". bzzdmxid must be text (bzzdmxid+'_dz' is text +).
create table bz_et_bzzd_dz (bzzdmxid varchar(50) primary key, bzzdid varchar(50), xh int, zd varchar(500), sm varchar(100));
create table bz_et_bzzd_yy (bzzdmxid varchar(50) primary key, bzzdid varchar(50), xh int, zd varchar(500), sm varchar(100));
create table bz_et_bzzd_hj (bzzdmxid varchar(50) primary key, bzzdid varchar(50), xh int, zd varchar(500), sm varchar(100));
create table bz_et_bzzd_ss (bzzdmxid varchar(50) primary key, bzzdid varchar(50), xh int, zd varchar(500), sm varchar(100));
create table bz_et_bzzd_hl (bzzdmxid varchar(50) primary key, bzzdid varchar(50), xh int, zd varchar(500), sm varchar(100));

-- 疾病字典 大类/项目: ChildHealthHandler.ComprehensiveQuery:336-337 "dm_jbzd_jbdl dl inner join dm_jbzd_jbxm xm on dl.lbid=xm.lbid and dl.zt=0 and xm.zt=0",
-- fields "dl.dm, dl.mc, dl.lbid, xm.*", where dl.dm / dl.lbid, default sort dl.last_modified.
-- xm's other columns are not named anywhere in src/ (xm.* only); xmid/dm/mc/xh are guesses.
create table dm_jbzd_jbdl (
    lbid varchar(50) primary key, yhid varchar(50), dm varchar(50), mc varchar(100), last_modified timestamp, zt smallint default 0);
create table dm_jbzd_jbxm (
    xmid varchar(50) primary key, yhid varchar(50), lbid varchar(50), dm varchar(50), mc varchar(200), xh int,
    last_modified timestamp, zt smallint default 0);

-- 本单位系统设置: BusinessLogic.bDmxtglxtszlocal.getDqz "select dqz from dm_xtgl_xtsz_local where yhid=@yhid and dwid=@dwid
-- and csdm=@csdm" (ChildHealthHandler.GrowthEvaluation:355 asks csdm '302001' and compares dqz with "True").
create table dm_xtgl_xtsz_local (
    yhid varchar(50), dwid varchar(50), csdm varchar(50), dqz varchar(200), zt smallint default 0,
    primary key (yhid, dwid, csdm));

-- 高危儿专案 随访记录: ChildHealthHandler.ComprehensiveQuery:448/495/528 (derived sfjl: gwezaid yyrq sfrq sfdwmc sfys sznl sffs sjmc zhg jbzd, zt=0),
-- ChildHealthHandler.ComprehensiveQueryFilters:161-182 (sfjl.sfrq sffs zhg), ChildHealthHandler.HighRiskCaseAnalysis:83/101 (sfjl.rq jbzd zdjy sfdwmc sfys), :239/244 (sfjl.rq), :258 (sfjl.sjid).
-- rq and sfrq are both kept: ChildHealthHandler.HighRiskCaseAnalysis reads sfjl.rq where ChildHealthHandler.ComprehensiveQuery, ChildHealthHandler.ComprehensiveQueryFilters read sfjl.sfrq (see report).
create table sj_etbj_gweza_sfjl (
    sjid varchar primary key, yhid varchar, cjrq timestamp, dwid varchar, gwezaid varchar, gxczyxm varchar,
    gxrq timestamp, jbzd varchar, last_modified timestamp, lrr varchar, nl smallint, rq timestamp, sc numeric,
    sc_lcpj1 varchar, sc_lcpj6 varchar, scczyid varchar, scczyxm varchar, scrq timestamp, sfdwid varchar,
    sfdwmc varchar, sffs varchar, sfjl varchar, sfys varchar, sgtz_lcpj1 varchar, sgtz_lcpj6 varchar, sjmc varchar,
    sznl varchar, tz numeric, tz_lcpj1 varchar, tz_lcpj6 varchar, xss smallint, xss_pj varchar, xxb_hgxdc smallint,
    xxb_xxbhd_ysz numeric, xxb_xxbhd_yxz numeric, xxb_xzcc varchar, xxb_xztz smallint, xxb_xztz_jl varchar,
    yl smallint, yyrq timestamp, yyrq_xingq varchar, yyys varchar, za_bjzd varchar, za_fpe smallint, za_glb smallint,
    za_px smallint, za_xxb smallint, za_yybl smallint, zdjy varchar, zhg varchar, zhg_qt varchar, zt smallint default 0,
    sfrq timestamp generated always as (rq) stored,
    fwdx varchar);

-- 儿童保健 预约通知: ChildHealthHandler.PendingWorkLists:394-437/513-514 (yytz.etid zt yyrq lbmc gb, yytz.*). Key sjid (ChildHealthHandler.HighRiskFollowUps:680 GetModel by sjid).
-- The AppointmentNotice model (ChildHealthHandler.CheckupCaseRegistration:640-700, outside the scope) will also write: cjczyid cjczyxm cjrq dxtz_bjzs dxtz_yy
-- dyb dybid gbr gbrq gbyy jcdwid jcdwmc jcrq jcys lb lxdh sctx sy_xz tzlr xm yd yd_ddsj yd_dwid yd_dwmc yd_dyb yd_dybid
-- yd_yydw yd_yyqn yydwid yydwmc yyfz yyrq_xqi yyys; replace this table by the model-based one when that model lands.
create table sj_etbj_yytz (
    sjid varchar(50) primary key, yhid varchar(50), cjczyid varchar(50), cjczyxm varchar(50), cjrq timestamp, dwid varchar(50),
    dxtz_bjzs smallint, dxtz_yy smallint, dyb varchar(100), dybid varchar(50), etid varchar(50),
    gb smallint default 0,     -- 关闭 (ChildHealthHandler.PendingWorkLists yytz.gb=1)
    gbr varchar(50), gbrq timestamp, gbyy varchar(200),
    jcdwid varchar(50), jcdwmc varchar(100), jcrq timestamp, jcys varchar(50), last_modified timestamp, lb varchar(50),
    lbmc varchar(100), lxdh varchar(50), scczyid varchar(50), scczyxm varchar(50), scrq timestamp, sctx varchar(200),
    sy_xz smallint, tzlr varchar(1000), xm varchar(50), yd smallint, yd_ddsj timestamp, yd_dwid varchar(50), yd_dwmc varchar(100),
    yd_dyb varchar(100), yd_dybid varchar(50), yd_yydw smallint, yd_yyqn smallint, yydwid varchar(50), yydwmc varchar(100),
    yyfz varchar(50), yyrq timestamp, yyrq_xqi varchar(20), yyys varchar(50), zt smallint default 0);

-- 妇幼 预约通知 (vaccination appointments): ChildHealthHandler.ComprehensiveQuery:451/474 "inner join sj_fybj_yytz yytz on xse.grid = yytz.daid and yytz.zt=0
-- inner join dm_xtgl_dwdm dwdm on yytz.dwid = dwdm.dwid", fields yytz.yyrq, yytz.yyrq_xqi, yytz.yyfl; ChildHealthHandler.ComprehensiveQueryFilters:457/461 yytz.yyrq.
-- Key yyid (ChildHealthHandler.CheckupCaseRegistration:531 dc[0].yyid).
create table sj_fybj_yytz (
    yyid varchar(50) primary key, yhid varchar(50),
    daid varchar(50),          -- 档案id = sj_et_xse.grid
    day int, dwid varchar(50), dyb varchar(100), dybid varchar(50), last_modified timestamp, wxts varchar(200),
    xxtx smallint, yyfl varchar(50), yyrq timestamp, yyrq_jgts varchar(20), yyrq_sd_value varchar(20), yyrq_sj varchar(10),
    yyrq_xqi varchar(20), zt smallint default 0);

-- 专案儿 (zeacx): ChildHealthHandler.ComprehensiveQuery:477-478 "sj_etbj_zae zae inner join sj_et_xse xse on zae.etid=xse.etid", fields zae.zaid etid zabh ly bxhj
-- jdrq jdyymc lbmc zays sg tz lyfs, fq_tz, mq_tz (unqualified; xse has neither); ChildHealthHandler.ComprehensiveQueryFilters:494/498 zae.jdrq.
create table sj_etbj_zae (
    zaid varchar(50) primary key, yhid varchar(50), bxhj varchar(10), cjczyid varchar(50), cjczyxm varchar(50), cjrq timestamp,
    dwid varchar(50), etid varchar(50), gxczyxm varchar(50), gxrq timestamp, jdrq timestamp, jdys varchar(50), jdyyid varchar(50),
    jdyymc varchar(100), jqid varchar(50), last_modified timestamp, lb varchar(20), lbmc varchar(100), ly varchar(100),
    nl smallint, sg numeric(6,1), sznl varchar(50), tb_ysc smallint, tjid varchar(50), tz numeric(6,2), yl smallint,
    zabh varchar(50), zays varchar(500), zdpd smallint, zt smallint default 0,
    ja smallint default 0,     -- 结案
    zg smallint default 0,     -- 转归
    lyfs varchar(100), fq_tz numeric(6,2), mq_tz numeric(6,2));

-- 专案 高危儿 / 复诊 (zaefz): ChildHealthHandler.ComprehensiveQuery:481-484 "sj_etbj_za_gwe zae ... inner join sj_etbj_za_gwefz zaefz on zaefz.zaid=zae.zaid and
-- zaefz.zt=0", fields zae.zaid etid zabh, zaefz.fzrq sznl yyrq tz tz_lcpj1 sc sc_lcpj1 sgtz_lcpj1, fzdwmc fzys (unqualified);
-- ChildHealthHandler.ComprehensiveQueryFilters:531/535 fzrq (unqualified), :540 zae.ja. sj_etbj_za_gwe must not get fzrq/fzdwmc/fzys.
create table sj_etbj_za_gwe (
    zaid varchar(50) primary key, yhid varchar(50), blxhd smallint, bscsr varchar(500), cjczyxm varchar(50), cjrq timestamp,
    dwid varchar(50), etid varchar(50), fzjc varchar(500), gwejd smallint, gwfj_jb smallint, gwfj_mc varchar(50),
    gwys_ch varchar(500), gwys_cq varchar(500), gwys_cs varchar(500), gwys_qt varchar(500), gxczyxm varchar(50), gxrq timestamp,
    hd_jsts int, hd_shts int, hd_zts int, ja smallint default 0, jadwmc varchar(200), jarq timestamp, jays varchar(50),
    jayy varchar(500), jddwid varchar(50), jddwmc varchar(200), jdrq timestamp, jdys varchar(50), jztl_sznl varchar(50),
    jztl_yl numeric(10,2), last_modified timestamp, lybsc_cl varchar(500), lybsc_clcs varchar(500), lybsc_fww_szzc varchar(500),
    lybsc_fww_szzc_yc smallint, lybsc_fww_tt varchar(500), lybsc_fww_tt_yc smallint, lybsc_jzl_ysz varchar(500),
    lybsc_jzl_ysz_yc smallint, lybsc_jzl_yxz varchar(500), lybsc_jzl_yxz_yc smallint, lybsc_jzl_zsz varchar(500),
    lybsc_jzl_zsz_yc smallint, lybsc_jzl_zxz varchar(500), lybsc_jzl_zxz_yc smallint, lybsc_qt varchar(500),
    lybsc_stjc_rlfy varchar(500), lybsc_stjc_rlfy_yc smallint, lybsc_stjc_sfy varchar(500), lybsc_stjc_sfy_yc smallint,
    lybsc_stjc_tfy varchar(500), lybsc_stjc_tfy_yc smallint, lybsc_yczs varchar(500), lybsc_yczs_yc smallint,
    lybsc_yww_lqtt varchar(500), lybsc_yww_lqtt_yc smallint, nl smallint, scdwid varchar(50), scdwmc varchar(200),
    scsj timestamp, scys varchar(50), sznl varchar(50), yl smallint, zabh varchar(50), zd varchar(500), zg smallint,
    zgdwmc varchar(200), zgrq timestamp, zgys varchar(50), zgyy varchar(500), zhg varchar(50), zqyc_45ybzw smallint,
    zqyc_6ybxt smallint, zqyc_jnfz smallint, zqyc_prkl smallint, zqyc_qt smallint, zqyc_smyc smallint, zqyc_xdt smallint,
    zqyc_yczssm smallint, zqyc_zfyds smallint, zqyc_ztycyl smallint, zt smallint default 0);
create table sj_etbj_za_gwefz (
    fzid varchar(50) primary key, yhid varchar(50), dwid varchar(50), fzdwid varchar(50), fzdwmc varchar(200), fzrq timestamp,
    fzys varchar(50), gwys_ch varchar(500), gwys_cq varchar(500), gwys_cs varchar(500), gycs varchar(500), jztl_sznl varchar(50),
    jztl_yl numeric(10,2), last_modified timestamp, lybsc_cl varchar(500), lybsc_clcs varchar(500), lybsc_fww_szzc varchar(500),
    lybsc_fww_szzc_yc smallint, lybsc_fww_tt varchar(500), lybsc_fww_tt_yc smallint, lybsc_jzl_ysz varchar(500),
    lybsc_jzl_ysz_yc smallint, lybsc_jzl_yxz varchar(500), lybsc_jzl_yxz_yc smallint, lybsc_jzl_zsz varchar(500),
    lybsc_jzl_zsz_yc smallint, lybsc_jzl_zxz varchar(500), lybsc_jzl_zxz_yc smallint, lybsc_qt varchar(500),
    lybsc_stjc_rlfy varchar(500), lybsc_stjc_rlfy_yc smallint, lybsc_stjc_sfy varchar(500), lybsc_stjc_sfy_yc smallint,
    lybsc_stjc_tfy varchar(500), lybsc_stjc_tfy_yc smallint, lybsc_yczs varchar(500), lybsc_yczs_yc smallint,
    lybsc_yww_lqtt varchar(500), lybsc_yww_lqtt_yc smallint, lybsc_zz varchar(500), nl smallint, qtjc varchar(500),
    sc numeric(6,1), sc_lcpj1 varchar(50), sc_lcpj6 varchar(500), sgtz_lcpj1 varchar(50), sgtz_lcpj6 varchar(500),
    sjydjc varchar(500), sznl varchar(50), tgfypj varchar(500), tz numeric(6,2), tz_lcpj1 varchar(50), tz_lcpj6 varchar(500),
    xlfypg varchar(500), yl smallint, yyrq timestamp, yyrq_xiqi varchar(50), zaid varchar(50), zg varchar(50), zhpg varchar(500),
    zt smallint default 0, gsdwid varchar(50));

-- 集体儿童 班级: ChildHealthHandler.HighRiskCaseAnalysis:95/106 "left join sj_jtet_bj bj on bj.bjid=ettj.bjid and bj.yeyid=yey.yeyid and bj.zt=0", bj.mc, bj.bh.
create table sj_jtet_bj (
    bjid varchar(50) primary key, yhid varchar(50), bh varchar(50), bm varchar, cjczyxm varchar, cjrq timestamp,
    dwid varchar(50), jj varchar, kbsj timestamp, lb varchar, mc varchar(100), nf varchar, ty smallint default 0,
    tysj timestamp, tyyy varchar, xq varchar, yeyid varchar(50), zt smallint default 0);

-- =====================================================================================
-- 3. 预约管理 (WeChat database _WX; the stand-in drops the database name)
-- =====================================================================================
-- Readers: ChildHealthHandler.HighRiskCaseAnalysis:444-536 QueryAppointments ("select * from vw_yygl_yyxx[_tt] zxyy where 1=1 and zxyy.yhid=..
--   [yy_xmlx ksid yy_xmmc yyrq lxr xm lxr_dh yyzt ysmc yy_zje] order by yyrq|sortName", paging key yyid / yeyid);
--   ChildHealthHandler.HighRiskCaseAnalysis:581/601 ListAppointmentDetails (sj_user_zxyy_ttxx / sj_user_zxyy_xmmx by yhid, yyid, [fylx], zt=0).
-- Hints from ChildHealthHandler.OnlineAppointments (outside the scope): sj_user_zxyy has yyid dybid dyb groupmc groupid(=幼儿园 yeyid) rq (the
-- appointment day, compared as convert(varchar,rq,23)); sj_user_zxyy_ttxx is read by key yyid (rs_nan rs_nv ttmc lxr
-- lxr_dh); the items carry xmid xmmc fylx je unit bcxm gxxm bz (sj_user_zxyy_xmmx_person).

-- 预约 (one row per appointment, personal or group)
create table sj_user_zxyy (
    yyid varchar(50) primary key, yhid varchar(50), dwid varchar(50),
    ksid varchar(50),          -- 科室 (personal ones are limited to the operator's ksid)
    yy_xmlx varchar(10),       -- 个人 / 团体
    rq timestamp,              -- 预约日期 (exposed as yyrq)
    xm varchar(50),            -- 预约人 (child) name
    lxr varchar(50), lxr_dh varchar(50),
    yyzt varchar(20),          -- 预约状态
    ysmc varchar(50),          -- 医生名称
    dyb varchar(100), dybid varchar(50),
    groupid varchar(50), groupmc varchar(100),   -- group appointments: 幼儿园 id (yeyid) and name
    qx smallint default 0,     -- 取消 (ChildHealthHandler.AppointmentReports:320 qx=0)
    last_modified timestamp, zt smallint default 0);

-- 团体信息 (key yyid, one per group appointment)
create table sj_user_zxyy_ttxx (
    yyid varchar(50) primary key, yhid varchar(50),
    ttmc varchar(100),         -- 团体(幼儿园)名称
    lxr varchar(50), lxr_dh varchar(50),
    rs_nan int default 0, rs_nv int default 0,
    last_modified timestamp, zt smallint default 0);

-- 预约项目明细
create table sj_user_zxyy_xmmx (
    sjid varchar(50) primary key, yhid varchar(50), yyid varchar(50),
    xmid varchar(50), xmmc varchar(200), fylx varchar(50), je numeric(12,2), unit varchar(20),
    bcxm smallint default 0, gxxm smallint default 0, bz varchar(200),
    last_modified timestamp, zt smallint default 0);

-- 个人预约: yy_xmmc = the item names, yy_zje = the items' total (zxyy.yy_zje = '..' compares as numeric).
create view vw_yygl_yyxx as
select zxyy.yyid, zxyy.yhid, zxyy.dwid, zxyy.ksid, zxyy.yy_xmlx,
       (select string_agg(xmmx.xmmc, ',' order by xmmx.xmmc) from sj_user_zxyy_xmmx xmmx where xmmx.yyid = zxyy.yyid and xmmx.zt = 0) as yy_xmmc,
       (select sum(xmmx.je) from sj_user_zxyy_xmmx xmmx where xmmx.yyid = zxyy.yyid and xmmx.zt = 0) as yy_zje,
       zxyy.rq as yyrq, zxyy.xm, zxyy.lxr, zxyy.lxr_dh, zxyy.yyzt, zxyy.ysmc, zxyy.dyb, zxyy.dybid
from sj_user_zxyy zxyy
where zxyy.zt = 0 and zxyy.yy_xmlx = '个人';

-- 团体预约: paged by yeyid (= groupid); contact and head counts from the group's ttxx row.
create view vw_yygl_yyxx_tt as
select zxyy.yyid, zxyy.groupid as yeyid, coalesce(ttxx.ttmc, zxyy.groupmc) as yeymc,
       zxyy.yhid, zxyy.dwid, zxyy.ksid, zxyy.yy_xmlx,
       (select string_agg(xmmx.xmmc, ',' order by xmmx.xmmc) from sj_user_zxyy_xmmx xmmx where xmmx.yyid = zxyy.yyid and xmmx.zt = 0) as yy_xmmc,
       (select sum(xmmx.je) from sj_user_zxyy_xmmx xmmx where xmmx.yyid = zxyy.yyid and xmmx.zt = 0) as yy_zje,
       zxyy.rq as yyrq, zxyy.xm, coalesce(ttxx.lxr, zxyy.lxr) as lxr, coalesce(ttxx.lxr_dh, zxyy.lxr_dh) as lxr_dh,
       ttxx.rs_nan, ttxx.rs_nv, zxyy.yyzt, zxyy.ysmc
from sj_user_zxyy zxyy
left join sj_user_zxyy_ttxx ttxx on ttxx.yyid = zxyy.yyid and ttxx.zt = 0
where zxyy.zt = 0 and zxyy.yy_xmlx = '团体';

-- 视力筛查统计报表、转诊、系统设置；地区、单位名称
create table sj_etbj_bb_slsc (
    sjid varchar primary key, yhid varchar, bblx varchar, bll6 numeric, bls6 int, cjczyxm varchar, cjrq timestamp, dl varchar, dqid varchar,
    dwid varchar, dzjds int, ets06 int, ets6 int, fwly varchar, gsdxd varchar, hklb varchar, ja varchar, jcl06 numeric, jcl6 numeric,
    jcs06 int, jcs6 int, nf varchar, nlms varchar, sd smallint, sd_czyxm varchar, sdsj timestamp, sjly varchar, tjsj1 timestamp,
    tjsj2 timestamp, ycl06 numeric, ycs06 int, yf varchar, yyid varchar, yymc varchar, zc varchar, zt smallint, zzl06 numeric, zzs06 int, glzt varchar, js smallint default 0);
create table sj_etbj_gweza_zzd (
    sjid varchar primary key, yhid varchar, bz varchar, cjczyxm varchar, cjrq timestamp, dwid varchar, gwezaid varchar,
    last_modified timestamp, zc_gljgid varchar, zc_gljgmc varchar, zc_jws varchar, zc_xbs varchar, zc_zljg varchar, zc_zz varchar,
    zcrq timestamp, zh smallint, zh_jcjg varchar, zh_jgid varchar, zh_jgmc varchar, zh_rq timestamp, zh_zdjg varchar, zh_zlkfjy varchar,
    zh_zybah varchar, zh_zzys varchar, zr_jgid varchar, zr_jgmc varchar, zr_jjyy varchar, zr_js smallint, zr_jsrq timestamp, zr_jsys varchar,
    zr_jzys varchar, zr_qr smallint, zr_shsj timestamp, zr_shyj varchar, zr_shys varchar, zt smallint, zzdja smallint, zzdja_jgid varchar,
    zzdja_jgmc varchar, zzdja_rq timestamp, zzys varchar);

create table dm_xtgl_xtsz (csdm varchar primary key, yhid varchar, dqz varchar);
create or replace function fun_pub_getdqmc(p_dqid text) returns varchar
language sql stable as $$ select xzdq.dqmc from dm_xtgl_xzdq xzdq where xzdq.dqid = p_dqid $$;

-- fun_pub_getdwmc(单位id) -> 单位名称. Calls: ChildHealthHandler.VisionScreeningReport:644 fun_pub_getdwmc(dwdm.dwid), ChildHealthHandler.VisionReportByUnit:616
-- fun_pub_getdwmc(slsc.yyid) (sj_etbj_bb_slsc.yyid = dm_xtgl_dwdm.dwid, ChildHealthHandler.VisionScreeningReport:666 "dwdm.dwid=slsc.yyid").
create or replace function fun_pub_getdwmc(p_dwid text) returns varchar
language sql stable as $$ select dwdm.mc from dm_xtgl_dwdm dwdm where dwdm.dwid = p_dwid $$;

-- 就诊医嘱、化验与影像、医嘱代码；检查模板、化验检查、服务项目、睡眠问卷；预约通知、专案、在线预约
create table dm_xtgl_yzdm (
    yzid varchar(50) primary key, yhid varchar(50), dwid varchar(50), dm varchar(50), mc varchar(200), lb varchar(50),
    yzfl varchar(20), jcdd varchar(200), zysx varchar(500), dw varchar(20), dj numeric(12,2), xh int, yyfl varchar(50),
    sdmc varchar(50), sd1 numeric(10,2), sd2 numeric(10,2), sddw varchar(10), last_modified timestamp, zt smallint default 0);
create table dm_et_hyjc_mb (mbid varchar primary key, yhid varchar, dm varchar, mbmc varchar, mblb_mc varchar, zt smallint);
create table sj_etzqfz_smws_jmyyewj (pcid varchar primary key, yhid varchar, bbh timestamp, bjzt varchar, bzbb varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, etid varchar, glsm varchar, jcdwid varchar, jcdwmc varchar, jcys varchar, jcysid varchar,
    last_modified timestamp, nl smallint, pcjg varchar, pcsj timestamp, pcwb smallint, pj varchar, qt varchar, rshfsj_f smallint,
    rshfsj_s smallint, rskl varchar, rssj_f smallint, rssj_s smallint, scczyid varchar, scczyxm varchar, scrq timestamp, smdd varchar,
    smdd_qt varchar, smsj_f_bt smallint, smsj_f_ws smallint, smsj_s_bt smallint, smsj_s_ws smallint, smzs varchar, smzsj smallint,
    sznl varchar, xinqi varchar, yl int, yszd varchar, yxcs smallint, yxsj_bzd smallint, yxsj_f smallint, yxsj_s smallint, yyrq timestamp,
    zt smallint);
create table sj_et_hyjc (jcid varchar primary key, yhid varchar, bbh timestamp, cjczyxm varchar, cjrq timestamp, cysj timestamp,
    dwid varchar, dyb varchar, dybid varchar, etid varchar, gxczyxm varchar, gxrq timestamp, hysj timestamp, hyys varchar, jcdh varchar,
    jcdwid varchar, jcdwmc varchar, jcsd varchar, last_modified timestamp, mbdm varchar, mzh varchar, shsj timestamp, shys varchar,
    sjxm varchar, sjys varchar, zt smallint);
create table sj_et_hyjc_mx (sjid varchar primary key, yhid varchar, bbh timestamp, ckbz varchar, dw varchar, dx smallint, etid varchar,
    jcdh varchar, jcid varchar, jg varchar, last_modified timestamp, lbmc varchar, mc varchar, pj varchar, xmdm varchar, xmid varchar,
    zt smallint);
create table sj_etbj_fwxm (sjid varchar primary key, yhid varchar, bbh timestamp, bfxm smallint, cjczyxm varchar, cjrq timestamp,
    dm varchar, dwid varchar, etid varchar, fwdwid varchar, fwdwmc varchar, fwlb varchar, fwsj timestamp, jf numeric, jqid varchar,
    last_modified timestamp, mc varchar, nl smallint, nldw varchar, sd varchar, sdmc varchar, sjb varchar, sjbid varchar, xh smallint,
    xmid varchar, zfxm smallint, zt smallint);

create table dm_et_hyjc_mbmx (sjid varchar primary key, yhid varchar, mbid varchar, xmid varchar, zt smallint);
create table dm_hyjcxm (xmid varchar primary key, yhid varchar, lbmc varchar, xmdm varchar, mc varchar, dw varchar, ckbz varchar, zt smallint);
create table dm_et_fwxm (xmid varchar primary key, yhid varchar, dl varchar, dm varchar, mc varchar, sd varchar, sdmc varchar, sd1 numeric, sd2 numeric,
    sddw varchar, dqid_xian varchar, xh smallint, jf numeric, bfxm smallint, zfxm smallint, zt smallint);
create table dm_xtgl_zxyyxm (sjid varchar primary key, yhid varchar, mc varchar, zt smallint, rqfl varchar(50), tsrq varchar(50), qsnl numeric(10,2), zznl numeric(10,2), nldw varchar(10));
create table dm_xtgl_zxyyxm_mx (mxid varchar primary key, sjid varchar, yhid varchar, xmmc varchar, zt smallint);

create table dm_xtgl_yzdm_mx (
    mxid varchar(50) primary key, yhid varchar(50), ckz varchar(200), dw varchar(50), mc varchar(200), xh int,
    yzid varchar(50), zt smallint default 0);

-- 化验结果 [_ET]: base table of vw_fybj_yzjl_hyjg (no model; one row per item of an order)
create table sj_fybj_yzjl_hyjg (
    jgid varchar(50) primary key, yhid varchar(50), yzid varchar(50), jzid varchar(50), mxid varchar(50),
    jg varchar(200),           -- 结果
    jgts varchar(20),          -- 结果提示 (↑ ↓)
    last_modified timestamp, zt smallint default 0);

-- 影像检查结果 (ImagingExamRecord) [_ET]: "yzid = .. and jzid = .. and yxlr is not null order by img desc" (ChildHealthHandler.ClinicVisits:451)
create table sj_fybj_yzjl_yxjc (
    yxid varchar(50) primary key, yhid varchar(50), img smallint, jglx varchar(50), jzid varchar(50), shsj timestamp,
    shys varchar(50), yxjg varchar, yxjl varchar, yxlr varchar, yzid varchar(50), zxsj timestamp, zxys varchar(50));

-- 影像检查图像 (ImagingImageRecord) [_ET]: "yxid = .." (ChildHealthHandler.ClinicVisits:464); img is the image's address
create table sj_fybj_yzjl_yxjc_yx (
    sjid varchar(50) primary key, yhid varchar(50), img varchar, yxid varchar(50));

-- 医嘱记录 with the code's class and name; "select distinct yzfl .. where jzid = .." (ChildHealthHandler.ClinicVisits:298)
create view vw_fybj_yzjl as
select yzjl.yzid, yzjl.yhid, yzjl.jzid, yzjl.xh, yzjl.process, yzjl.last_modified,
       yzdm.yzfl, yzdm.mc as yzmc
from sj_fybj_yzjl yzjl
left join dm_xtgl_yzdm yzdm on yzdm.yzid = yzjl.yzid
where yzjl.zt = 0;

-- 申请单: "where jzid = .. and yzfl = '化验'|'影像' order by xh asc", reads mc, jcdd, bzsm (ChildHealthHandler.ClinicVisits:325-346)
create view vw_fybj_yzjl_sqd as
select yzjl.yzid, yzjl.yhid, yzjl.jzid, yzjl.xh, yzjl.process,
       yzdm.yzfl, yzdm.mc, yzdm.jcdd, yzdm.zysx as bzsm
from sj_fybj_yzjl yzjl
inner join dm_xtgl_yzdm yzdm on yzdm.yzid = yzjl.yzid
where yzjl.zt = 0;

-- 报告单 (OrderReportView, bVwfybjyzjlbgd): "yhid = .. and jzid = .." (ChildHealthHandler.ClinicVisits:411); only 化验 and 影像 are reported
create view vw_fybj_yzjl_bgd as
select yzid, yhid, jzid, xh, process, yzfl, yzmc
from vw_fybj_yzjl
where yzfl in ('化验', '影像');

-- 化验结果 (LabResultView, bVwfybjyzjlhyjg): "yhid = .. and yzid = .." (ChildHealthHandler.ClinicVisits:429); item name, unit, range from the code's items
create view vw_fybj_yzjl_hyjg as
select hyjg.jgid, hyjg.yhid, hyjg.yzid, hyjg.jzid, hyjg.mxid, mx.xh, mx.mc, mx.dw, mx.ckz, hyjg.jg, hyjg.jgts
from sj_fybj_yzjl_hyjg hyjg
left join dm_xtgl_yzdm_mx mx on mx.mxid = hyjg.mxid
where hyjg.zt = 0;

create table sj_fybj_yytz_yyqd (
    sjid varchar(50) primary key, yhid varchar(50), dwid varchar(50), yyid varchar(50), yzid varchar(50),
    bzsm varchar(500), last_modified timestamp, zt smallint default 0);

create table sj_user_zxyy_xmmx_person (
    sjid varchar(50) primary key, yhid varchar(50), bcxm smallint default 0, bz varchar(200),
    fwxmid varchar(50),        -- 服务项目 = dm_xtgl_zxyyxm.sjid (ChildHealthHandler.AppointmentReports GetHealthReport fwxmid)
    fylx varchar(50), gxxm smallint default 0, je numeric(12,2), last_modified timestamp, unit varchar(20),
    xmid varchar(50), xmmc varchar(200), yyid varchar(50), zt smallint default 0);

create table sj_userinfo_bind (
    sjid varchar(50) primary key, yhid varchar(50), openid varchar(100),
    dyb varchar(100), dybid varchar(50),   -- 绑定的档案: sj_et_xse / sj_etbj_jbzl / sj_ycf_jbzl and its id
    last_modified timestamp, zt smallint default 0);

create view vw_yygl_xmlist as
select xmmx.sjid, xmmx.yyid, zxyy.yhid, zxyy.dwid, zxyy.dybid as etid, zxyy.dyb, zxyy.xm, zxyy.rq as yyrq,
       xmmx.xmid, xmmx.xmmc, xmmx.fylx, xmmx.je, xmmx.unit, xmmx.bcxm, xmmx.gxxm, xmmx.bz,
       zxyyxm.mc as fwxmmc, zxyyxm.rqfl, zxyyxm.tsrq, zxyyxm.qsnl, zxyyxm.zznl, zxyyxm.nldw
from sj_user_zxyy_xmmx xmmx
inner join sj_user_zxyy zxyy on zxyy.yyid = xmmx.yyid and zxyy.zt = 0
left join dm_xtgl_zxyyxm zxyyxm on zxyyxm.sjid = xmmx.xmid and zxyyxm.zt = 0
where xmmx.zt = 0;

create or replace function proc_pub_yysdqd(p_yyfl text, p_dwid text, p_sd text, p_sddw text)
returns table ("key" varchar, bzsm varchar, yzid varchar, yhid varchar, dwid varchar, dm varchar, mc varchar, lb varchar,
    dw varchar, dj numeric, xh int, yyfl varchar, sdmc varchar, sd1 numeric, sd2 numeric, sddw varchar, zt smallint)
language sql stable as $$
    select yzdm.yzid, cast('' as varchar), yzdm.yzid, yzdm.yhid, yzdm.dwid, yzdm.dm, yzdm.mc, yzdm.lb, yzdm.dw, yzdm.dj, yzdm.xh,
           yzdm.yyfl, yzdm.sdmc, yzdm.sd1, yzdm.sd2, yzdm.sddw, yzdm.zt
    from dm_xtgl_yzdm yzdm
    where yzdm.zt = 0 and yzdm.dwid = p_dwid and yzdm.yyfl = p_yyfl and yzdm.sddw = p_sddw
      and cast(nullif(trim(p_sd), '') as numeric) between yzdm.sd1 and yzdm.sd2
    order by yzdm.xh, yzdm.yzid
$$;

-- 先天性心脏病登记：婴儿信息、首诊、筛查、随访、基本资料、知情同意书、调查
-- 先天性心脏病登记（先心病）：婴儿信息、诊断记录、筛查记录、随访记录 [_ET]
create table sj_et_xxb_yexx (
    yeid varchar primary key,
    yhid varchar,
    cjczyxm varchar,
    cjrq timestamp,
    cqcsxxbqz smallint,
    csrq timestamp,
    djdwid varchar,
    djdwmc varchar,
    djsj timestamp,
    djys varchar,
    dwid varchar,
    etid varchar,
    gxczyxm varchar,
    gxrq timestamp,
    jtzz_arrdqid varchar,
    jtzz_dqfhmc varchar,
    jtzz_dqid varchar,
    jtzz_mx varchar,
    last_modified timestamp,
    lxr1 varchar,
    lxr1_dh varchar,
    lxr2 varchar,
    lxr2_dh varchar,
    lxr3 varchar,
    lxr3_dh varchar,
    qszqtys smallint,
    scczyid varchar,
    scczyxm varchar,
    scrq timestamp,
    sznl varchar,
    tsqk varchar,
    tz numeric,
    xm varchar,
    yz2 smallint,
    zt smallint,
    zyh varchar);
create table sj_et_xxb_zdjl (
    sjid varchar primary key,
    yhid varchar,
    cjczyxm varchar,
    cjrq timestamp,
    dwid varchar,
    etid varchar,
    last_modified timestamp,
    scczyid varchar,
    scczyxm varchar,
    scrq timestamp,
    sznl varchar,
    xzcc_qk varchar,
    xzcc_ts varchar,
    zd_dqz varchar,
    zd_qtdqz varchar,
    zd_qtqz varchar,
    zd_qz varchar,
    zddwid varchar,
    zddwmc varchar,
    zdjg varchar,
    zdsj timestamp,
    zdxx varchar,
    zdys varchar,
    zt smallint,
    zz smallint);
create table sj_et_xxb_scjl (
    sjid varchar primary key,
    yhid varchar,
    cjczyxm varchar,
    cjrq timestamp,
    dwid varchar,
    etid varchar,
    last_modified timestamp,
    scczyid varchar,
    scczyxm varchar,
    scdwid varchar,
    scdwmc varchar,
    scjg varchar,
    scrq timestamp,
    scsj timestamp,
    scys varchar,
    sznl varchar,
    xybhd_fcrq timestamp,
    xybhd_jg varchar,
    xybhd_ysz numeric,
    xybhd_ysz_fc numeric,
    xybhd_yxz numeric,
    xybhd_yxz_fc numeric,
    xztz varchar,
    zt smallint,
    zz smallint);
create table sj_et_xxb_sfb (
    sjid varchar primary key,
    yhid varchar,
    cjczyxm varchar,
    cjrq timestamp,
    dwid varchar,
    etid varchar,
    gxczyxm varchar,
    gxrq timestamp,
    last_modified timestamp,
    lrr varchar,
    nl smallint,
    sc numeric,
    sc_lcpj1 varchar,
    sc_lcpj6 varchar,
    scczyxm varchar,
    scrq timestamp,
    sfdwid varchar,
    sfdwmc varchar,
    sflx varchar,
    sfqk varchar,
    sfsj timestamp,
    sfys varchar,
    sgtz_lcpj1 varchar,
    sgtz_lcpj6 varchar,
    ssfs varchar,
    ssjg varchar,
    swyy varchar,
    sznl varchar,
    tz numeric,
    tz_lcpj1 varchar,
    tz_lcpj6 varchar,
    xxb_xybhd_ysz numeric,
    xxb_xybhd_yxz numeric,
    xxb_xzcc varchar,
    xxb_xzcc_ts varchar,
    xxb_xztz_jl varchar,
    xybhd_jg varchar,
    yl smallint,
    ywid varchar,
    ywlx varchar,
    yyrq timestamp,
    yyrq_xinq varchar,
    yyys varchar,
    zt smallint,
    zz smallint,
    zz_zcsj timestamp,
    zz_zrjgmc varchar,
    sfjg varchar);

-- 出生缺陷（先天性心脏病）登记：基本资料、知情书、患病相关因素调查（库 _ET）
create table sj_et_xxb_jbzl (
    sjid varchar primary key, yhid varchar, cjczyxm varchar, cjrq timestamp, dwid varchar, etid varchar, gxczyxm varchar,
    gxrq timestamp, ja smallint, jadwid varchar, jadwmc varchar, jasj timestamp, jays varchar, jayy varchar, jddwid varchar,
    jddwmc varchar, jdrq timestamp, jdys varchar, last_modified timestamp, lrr varchar, ly varchar, nl smallint, scczyxm varchar,
    scrq timestamp, sfjl varchar, sjmc varchar, sznl varchar, xxb_xybhd_ysz numeric, xxb_xybhd_yxz numeric, xxb_xzcc varchar,
    xxb_xzcc_ts varchar, xybhd_jg varchar, yl smallint, zd_dqd varchar, zd_qd varchar, zd_qtdqd varchar, zd_qtqd varchar,
    zdyy_wdyy varchar, zdyyid varchar, zdyymc varchar, zt smallint);
create table sj_et_xxb_zqs (
    sjid varchar primary key, yhid varchar, cjczyxm varchar, cjrq timestamp, dwid varchar, dy smallint, dyrq timestamp, etid varchar,
    gxczyxm varchar, gxrq timestamp, gzdwid varchar, gzdwmc varchar, gzfs varchar, gzr varchar, gzrq timestamp, gzzt varchar,
    jhrgx varchar, jhrqm varchar, mqnl smallint, mqxm varchar, qsfs varchar, qzrq timestamp, scczyxm varchar, scrq timestamp,
    sfty varchar, sznl varchar, ywlb varchar, zt smallint, zyblh varchar, zych varchar);
create table sj_et_xxb_hgxdc (
    sjid varchar primary key, yhid varchar, cc smallint, cjczyxm varchar, cjrq timestamp, dcdwid varchar, dcdwmc varchar,
    dcrq timestamp, dcys varchar, dwid varchar, etid varchar, fm_qj varchar, fm_zx varchar, fq_nl smallint, fq_whcd varchar,
    gxczyxm varchar, gxrq timestamp, hkdz_arrdqid varchar, hkdz_dqfhmc varchar, hkdz_dqid varchar, jtzz_arrdqid varchar,
    jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar, jzs varchar, jzs_mx varchar, mq_nl smallint, mq_whcd varchar,
    nl smallint, scczyxm varchar, scrq timestamp, sznl varchar, yc smallint, ycs varchar, ycs_mx varchar, yl smallint, yq_xg varchar,
    yq_ys varchar, yq_yyjc varchar, yz varchar, yz_gfjc varchar, yz_hb varchar, yz_yd varchar, yz_yw varchar, zt smallint);

-- 高危儿统计报表
create table sj_etbj_bb_gweza (
    sjid varchar(50) primary key, yhid varchar(50), bblx varchar(50), cjczyxm varchar(50), dl varchar(50), dqfhjc varchar(200),
    dqfhmc varchar(200), dqid varchar(50), dqmc varchar(200), dwid varchar(50), fw varchar(50), gll numeric(10,2), gls int,
    gxczyxm varchar(50), gxrq timestamp, hklb varchar(50), ja_dm smallint, ja_mc varchar(50), jas int, jxdntzgl varchar(500),
    last_modified timestamp, ls_csdtz int, ls_fffx int, ls_fxdgr int, ls_fy int, ls_hdqglb int, ls_hfqglb int, ls_qdpx int,
    ls_qt int, ls_xtjx int, ls_xxb int, ls_yybl_dtz int, ls_yybl_szch int, ls_yybl_xs int, ls_yybl_yzyybl int, ls_zc int,
    ls_zls int, ls_zx int, ls_zzdpx int, ly varchar(50), nf varchar(50), qsrq timestamp, sd smallint, sd_czyxm varchar(50),
    sjjb int, sjjbmc varchar(50), xzdqid varchar(50), xzs int, yf varchar(50), zs int, zt smallint default 0, zzrq timestamp,
    ja smallint generated always as (ja_dm) stored);

-- 台账随访、异动；儿童统计报表
-- 台账体检随访 (ledger checkups): ChildFollowUpRecord / bSjettzsf, key tjid. ChildHealthHandler.LedgerMovements:388-470 (tzsf, tzsfdelete),
-- GetFollowUpGrid ChildHealthHandler.LedgerMovements:561-600 (select * where zt=0 and yhid=.. and etid=.. order by tjrq).
create table sj_et_tzsf (
    tjid varchar primary key, yhid varchar, cjczyxm varchar, cjrq timestamp, dwid varchar, etid varchar, gwys varchar,
    gxczyxm varchar, gxrq timestamp, nl smallint, sc numeric, sc_lcpj1 varchar, sc_lcpj2 varchar, sc_lcpj6 varchar,
    sgtz_lcpj1 varchar, sgtz_lcpj2 varchar, sgtz_lcpj6 varchar, sznl varchar,
    tgfypj varchar, tjdwid varchar, tjdwmc varchar, tjrq timestamp, tjys varchar, tz numeric, tz_lcpj1 varchar,
    tz_lcpj2 varchar, tz_lcpj6 varchar, xss smallint, xss_pj varchar, yl int, zt smallint default 0);

-- 台账动态 (the child's latest ledger status: 本县/外流/失访/幼儿园): ChildTrackingDetail / bSjettzdt, key etid.
-- ChildHealthHandler.LedgerMovements:141-185 (lrgl) and 231-272 (dtbg) build a new row without any id and write it with
-- InsertUpdateSqlForValue, so the only key that works is etid: one row per child, overwritten on each change.
create table sj_et_tzdt (
    etid varchar primary key, yhid varchar, dtdm varchar, dtmc varchar, dwid varchar, dz_mx varchar,
    last_gxczyxm varchar, last_modified timestamp, rq timestamp, tzdt varchar, zt smallint default 0);

-- vw_et_tzda (cxlb=tzcx) and vw_et_tzda_jbzl (cxlb=xxcx): BuildRecordGrid ChildHealthHandler.StatisticsLedger:17-300, select * paged on etid,
-- default order csrq. Filter columns: csrq kh xm xb mq_xm fq_xm gsdwid ja(1/0) hkdz_dqid jtzz_dqid gsd_dqid
-- fq_hkdz_dqid mq_hkdz_dqid dqid nl zt glzt(已管理/未管理) lrgldwmc ly nf hklb zrys. The rest are display columns.
--   nl: full years at today (台账年龄 0..6, 7+).
--   dqid: region of the owning unit (dm_xtgl_dwdm.dqid); a guess, the code only ORs/ANDs it with the other regions.
--   fq_hkdz_dqid: no table holds the father's household region (sj_et_xse and sj_et_xse_jbqk have none): null, so
--     dqlx=以上都是 (all regions alike) finds nothing.
-- vw_et_tzda: one row per ledger row of a live child; zt is the ledger's (qxgl sets it to 1, ChildHealthHandler.LedgerMovements:195), so
-- delete=已删除 lists the children taken off the ledger; glzt follows zt. ja, hklb, ly, nf, zrys are the ledger's.
create view vw_et_tzda as
select tzda.etid, xse.yhid, tzda.bh, jbzl.kh, xse.xm, xse.xb, xse.csrq, xse.mq_xm, xse.fq_xm, xse.lxdh, xse.lxdh_mq,
       date_part('year', age(localtimestamp, xse.csrq))::int as nl, jbzl.sznl,
       tzda.gsdwid, gsdw.mc as gsdwmc, gsdw.dqid, xse.gsd_dqid, xse.gsd_dqfhmc,
       coalesce(tzda.hkdz_dqid, xse.hkdz_dqid) as hkdz_dqid, coalesce(tzda.hkdz_dqfhmc, xse.hkdz_dqfhmc) as hkdz_dqfhmc,
       coalesce(tzda.hkdz_mx, xse.hkdz_mx) as hkdz_mx, xse.jtzz_dqid, xse.jtzz_dqfhmc, xse.jtzz_mx,
       jbqk.mq_hkdz_dqid, cast(null as varchar) as fq_hkdz_dqid,
       tzda.hklb, tzda.nf, tzda.ly, tzda.lydm, tzda.lrglrq, tzda.lrgldwmc, tzda.zrys, tzda.ja, tzda.jarq, tzda.jayy,
       tzda.sd, tzda.lset, tzda.hc, dt.dtmc, dt.rq as dtrq,
       case when tzda.zt = 0 then '已管理' else '未管理' end as glzt, tzda.zt
from sj_et_tzda tzda
inner join sj_et_xse xse on xse.etid = tzda.etid and xse.zt = 0
left join sj_etbj_jbzl jbzl on jbzl.etid = tzda.etid and jbzl.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = tzda.etid and jbqk.zt = 0
left join sj_et_tzdt dt on dt.etid = tzda.etid and dt.zt = 0
left join dm_xtgl_dwdm gsdw on gsdw.dwid = tzda.gsdwid;

-- vw_et_tzda_jbzl: every child with a care record (sj_etbj_jbzl), managed or not; zt is the child's (sj_et_xse.zt),
-- glzt = whether a live ledger row exists, ledger columns (bh hklb nf ly lrgldwmc zrys ...) null when not managed,
-- so gldt=在管 (lrgldwmc is not null) keeps the managed ones. ja is the care record's (jbzl.ja).
create view vw_et_tzda_jbzl as
select xse.etid, xse.yhid, tzda.bh, jbzl.kh, xse.xm, xse.xb, xse.csrq, xse.mq_xm, xse.fq_xm, xse.lxdh, xse.lxdh_mq,
       date_part('year', age(localtimestamp, xse.csrq))::int as nl, jbzl.sznl,
       xse.gsdwid, gsdw.mc as gsdwmc, gsdw.dqid, xse.gsd_dqid, xse.gsd_dqfhmc,
       xse.hkdz_dqid, xse.hkdz_dqfhmc, xse.hkdz_mx, xse.jtzz_dqid, xse.jtzz_dqfhmc, xse.jtzz_mx,
       jbqk.mq_hkdz_dqid, cast(null as varchar) as fq_hkdz_dqid,
       tzda.hklb, tzda.nf, tzda.ly, tzda.lydm, tzda.lrglrq, tzda.lrgldwmc, tzda.zrys, jbzl.ja, jbzl.jarq, jbzl.jayy,
       jbzl.jdrq, jbzl.jdys, tzda.sd, tzda.lset, tzda.hc, dt.dtmc, dt.rq as dtrq,
       case when tzda.etid is not null then '已管理' else '未管理' end as glzt, xse.zt
from sj_et_xse xse
inner join sj_etbj_jbzl jbzl on jbzl.etid = xse.etid and jbzl.zt = 0
left join sj_et_tzda tzda on tzda.etid = xse.etid and tzda.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = xse.etid and jbqk.zt = 0
left join sj_et_tzdt dt on dt.etid = xse.etid and dt.zt = 0
left join dm_xtgl_dwdm gsdw on gsdw.dwid = xse.gsdwid;

-- report tables of ChildHealthHandler.CheckupSummaryReport, ChildHealthHandler.PerformanceReport, ChildHealthHandler.ChildCountReport, ChildHealthHandler.CheckupReportRecords (models ReportRecord, ReportRecord2, ReportRecord3)

-- 儿童数统计报表（二测四查数据统计） (ReportRecord)
create table sj_etbj_bb_ets (
    sjid varchar(50) primary key, yhid varchar(50), bblx varchar(50), cjczyxm varchar(50), cjsj timestamp, dl varchar(50),
    dqdm varchar(50), dqfhmc varchar(200), dqid varchar(50), dqmc varchar(200), dwid varchar(50), glzt varchar(50),
    gsdxd varchar(50), hj int, hj_bm int, hj_n int, hj_v int, hklb varchar(50), ja varchar(50), nf varchar(50), nl00 int,
    nl00_bm int, nl00_n int, nl00_v int, nl01 int, nl01_bm int, nl01_n int, nl01_v int, nl02 int, nl02_bm int, nl02_n int,
    nl02_v int, nl03 int, nl03_bm int, nl03_n int, nl03_v int, nl04 int, nl04_bm int, nl04_n int, nl04_v int, nl05 int,
    nl05_bm int, nl05_n int, nl05_v int, nl06 int, nl06_bm int, nl06_n int, nl06_v int, nl07 int, nl07_bm int, nl07_n int,
    nl07_v int, nl08 int, nl08_bm int, nl08_n int, nl08_v int, nl09 int, nl09_bm int, nl09_n int, nl09_v int, nl10 int,
    nl10_bm int, nl10_n int, nl10_v int, nl11 int, nl11_bm int, nl11_n int, nl11_v int, nl12 int, nl12_bm int, nl12_n int,
    nl12_v int, nl13 int, nl13_bm int, nl13_n int, nl13_v int, nl14 int, nl14_bm int, nl14_n int, nl14_v int, nlfw varchar(50),
    nlms varchar(50), sd smallint default 0, sdczyid varchar(50), sdczyjb int, sdsj timestamp, sjly varchar(50), tjsj timestamp,
    yf varchar(50), zt smallint default 0);

-- 儿童体检基本情况统计报表（基本情况清单） (ReportRecord2)
create table sj_etbj_bb_jbqd (
    sjid varchar(50) primary key, yhid varchar(50), bbh timestamp, bblx varchar(50), bz varchar(500), cxrs int, dl varchar(50),
    dqfhjc varchar(200), dqfhmc varchar(200), dqid varchar(50), dqmc varchar(200), dwid varchar(50), fpl numeric(10,2),
    gll numeric(10,2), hb_bc int, hb_bz varchar(500), hb_fp_qd int, hb_fp_zd int, hb_fp_zhd int, hb_glbhdq int, hb_glbhfq int,
    hb_hxd_fy int, hb_hxd_sg int, hb_hxd_zy int, hb_jx int, hb_pfb int, hb_px_qd int, hb_px_zd int, hb_px_zhd int, hb_qt int,
    hb_rs int, hb_wssqf int, hb_xhd_fx int, hb_xhd_qt int, hb_xs int, hb_xxg int, hb_yb_qt int, hb_yb_sy int, hb_yybl int,
    hb_yybl_dtz int, hb_yybl_szch int, hb_yybl_xs int, hb_yybl_yzyybl int, hbet int, hbl numeric(10,2), hbls int,
    hklb varchar(50), ja_dm smallint, ja_mc varchar(50), jket int, last_modified timestamp, nf varchar(50), only_cun smallint,
    pxl numeric(10,2), qcl numeric(10,2), qd_bf int, qd_bj int, qd_bqty int, qd_dep int, qd_dts int, qd_dzz int, qd_fh int,
    qd_glbhyz int, qd_gwwj int, qd_jmy int, qd_ls int, qd_qc int, qd_qt int, qd_rs int, qd_sq int, qsrq timestamp, sc_jzs int,
    sc_pj1sd int, sc_pj2sd int, sc_pj3sd int, sc_pj_1sd int, sc_pj_2sd int, sc_pj_3sd int, sc_pj_jz int, sd smallint default 0,
    sd_czyxm varchar(50), sgtz_jzs int, sgtz_pj1sd int, sgtz_pj2sd int, sgtz_pj3sd int, sgtz_pj_1sd int, sgtz_pj_2sd int,
    sgtz_pj_3sd int, sgtz_pj_jz int, sjjb int, sjjbmc varchar(50), sjl numeric(10,2), sjrs int, ss varchar(50), tz_jzs int,
    tz_pj1sd int, tz_pj2sd int, tz_pj3sd int, tz_pj_1sd int, tz_pj_2sd int, tz_pj_3sd int, tz_pj_jz int, xzdqid varchar(50),
    yf varchar(50), yjrs int, ywlb varchar(50), yybll numeric(10,2), zt smallint default 0, zzrq timestamp);

-- 儿童保健绩效报表 (ReportRecord3)
create table sj_etbj_bb_jxgl (
    sjid varchar(50) primary key, yhid varchar(50), bblx varchar(50), cjczyxm varchar(50), cjrq timestamp, dl varchar(50),
    dwid varchar(50), etlb varchar(50), fwsj1 timestamp, fwsj2 timestamp, hklb varchar(50), jd_rs int, jk_rs int, jkjc_rs int,
    ly varchar(50), nf varchar(50), ryjc_rs int, sd smallint default 0, sdczyid varchar(50), sdczyjb int, sdsj timestamp,
    tjlx varchar(50), tzcp_rs int, xsefs_rs int, ybj_rs int, yf varchar(50), yyid varchar(50), yymc varchar(200),
    zt smallint default 0, zyjc_rs int);

-- Columns that these four handlers read on tables already in db/schema.sql but that schema.sql lacks
-- ChildHealthHandler.CheckupSummaryReport:332 "case when jb_qt = '1'" in the branch over sj_etbj_jkjc (the sj_jtet_kb_ettj branch has it)
-- ChildHealthHandler.CheckupReportRecords BuildVisitStatisticsGrid, ChildHealthHandler.CheckupReportRecords:691 "xzdq.ty=0" and :656 "dwdm.dm as '代码'"

-- 儿童当前未结案高危专案的高危因素（ChildHealthHandler.CheckupCaseRegistration、集体儿童）
create or replace function etbj_getgwys_exists(p_etid text) returns varchar language sql stable as $$
    select string_agg(g.gwys, '，' order by g.xh) from sj_etbj_gweza_gwys g
    join sj_etbj_gweza z on z.gwezaid = g.gwezaid
    where z.etid = p_etid and z.zt = 0 and z.ja = 0 and g.zt = 0 $$;

-- 营养分析：膳食调查、进餐与食物登记、食物编码、分析报告
-- nutrition analysis report (营养分析报告) of ChildHealthHandler.NutritionReport (GenerateNutritionReport) and its
-- readers in ChildHealthHandler.NbnaAssessment (GetAnalysisReportList/-View) and ChildHealthHandler.MealRegisters (ChildHealthHandler.MealRegisters:406/417/450 read sj_yyfx_fxbg_zb).
-- Models and b* classes: src/BusinessLogic/NutritionReportTables.cs.
-- Reads the tables sj_yyfx_ssdc, sj_yyfx_jcdj, sj_yyfx_sw and dm_yyfx_swbm; the two functions at the
-- end are plpgsql, so they may be created before those tables, but they run only once those exist.
-- Nutrient codes (bm of dm_yyfx_yypj; columns of dm_yyfx_swbm per 100 g, of dm_yyfx_yyxq, sj_yyfx_yyxq, sj_yyfx_swxhmx and of
-- vw_yyfx_view): nl sf dbz zf ssxw tshhw hf hlbs va vb1 vb2 nks vb6 vb12 ys vc vd ve jia na gai mei tie meng xin tong lin xi zfs dgc ajs_zl ajs_yl ajs_liang ajs_lai ajs_guang ajs_bb ajs_luo ajs_su ajs_se ajs_jie ajs_jing ajs_zu ajs_bin ajs_td ajs_gu ajs_gan ajs_pu ajs_si.

-- ---------------------------------------------------------------- report tables, written on 保存 (ChildHealthHandler.NutritionReport:875-1133)
-- 报告主表 NutritionReportIndicator / bSjyyfxfxbgzb, key yyfxid (ChildHealthHandler.NutritionReport:877-898; GetModel ChildHealthHandler.NbnaAssessment:133; filters zt, ssdcid
-- ChildHealthHandler.MealRegisters:450/ChildHealthHandler.NutritionReport:895; list ChildHealthHandler.NbnaAssessment:96 reads yyfx.* and filters qsrq zzrq fxrq ts). ts/zrrs Convert.ToInt32, dates DateTime.
create table sj_yyfx_fxbg_zb (
    yyfxid varchar primary key, yhid varchar, bbh timestamp, cjczyid varchar, cjczyxm varchar, cjrq timestamp,
    dwid varchar, fxrq timestamp, last_modified timestamp, qsrq timestamp, sctx varchar, ssdcid varchar, ts int,
    zp varchar, zrrs int, zt smallint default 0, zzrq timestamp);

-- 营养素评价 NutritionEvaluation / bSjyyfxfxbgyypj, key yypjid (ChildHealthHandler.NutritionReport:903-923): sjsrl/tjsrl/bfb Convert.ToDouble -> double,
-- ypj = true -> bool.
create table sj_yyfx_fxbg_yypj (
    yypjid varchar primary key, yhid varchar, bbh timestamp, bfb double precision, bm varchar, cjczyid varchar,
    cjczyxm varchar, cjrq timestamp, dw varchar, dwid varchar, last_modified timestamp, mc varchar, pj varchar,
    sctx varchar, sjsrl double precision, tjsrl double precision, ypj smallint, yyfxid varchar, zt smallint default 0);

-- 能量来源 EnergySourceReport / bSjyyfxfxbgnlly, key nllyid (ChildHealthHandler.NutritionReport:932-950); values from the posted nllyList.
create table sj_yyfx_fxbg_nlly (
    nllyid varchar primary key, yhid varchar, bbh timestamp, bfb numeric, bm varchar, cjczyid varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, last_modified timestamp, mc varchar, pj varchar, sctx varchar, srl numeric,
    tjz1 numeric, tjz2 numeric, yyfxid varchar, zt smallint default 0);

-- 蛋白质来源 ProteinSourceReport / bSjyyfxfxbgdbzly, key dbzlyid (ChildHealthHandler.NutritionReport:1084-1102); sy_xz = false -> bool.
create table sj_yyfx_fxbg_dbzly (
    dbzlyid varchar primary key, yhid varchar, bbh timestamp, bfb numeric, cjczyid varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, last_modified timestamp, mc varchar, pj varchar, sctx varchar, srl numeric,
    sy_xz smallint, tjz1 numeric, tjz2 numeric, yyfxid varchar, zt smallint default 0);

-- 三餐供能比 EnergyDistribution / bSjyyfxfxbgnlfb, key nlfbid (ChildHealthHandler.NutritionReport:1113-1131, not for 询问法).
create table sj_yyfx_fxbg_nlfb (
    nlfbid varchar primary key, yhid varchar, bbh timestamp, bfb numeric, cb varchar, cjczyid varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, last_modified timestamp, pj varchar, sctx varchar, srl numeric, sy_xz smallint,
    tjz1 numeric, tjz2 numeric, yyfxid varchar, zt smallint default 0);

-- 食物份量 FoodConsumptionSummary / bSjyyfxfxbgswxhfn, key swxhfnid (ChildHealthHandler.NutritionReport:960-977).
create table sj_yyfx_fxbg_swxhfn (
    swxhfnid varchar primary key, yhid varchar, bbh timestamp, bfb numeric, cjczyid varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, last_modified timestamp, lb varchar, nl numeric, rj numeric, sctx varchar,
    yyfxid varchar, zl numeric, zt smallint default 0);

-- 食物消耗份量 FoodConsumption / bSjyyfxswxhfn, key swxhfnid: the same rows again, same ids (ChildHealthHandler.NutritionReport:979-994).
create table sj_yyfx_swxhfn (
    swxhfnid varchar primary key, yhid varchar, bbh timestamp, bfb numeric, cjczyid varchar, cjczyxm varchar,
    cjrq timestamp, dwid varchar, lb varchar, nl numeric, rj numeric, yyfxid varchar, zl numeric,
    zt smallint default 0);

-- 食物消耗明细 FoodConsumptionDetail / bSjyyfxswxhmx, key swxhmxid (ChildHealthHandler.NutritionReport:1002-1075): the posted swfhmxList, i.e. the rows of
-- vw_yyfx_view(..,'sj_yyfx_swxhmx',..) sent back. sc 登记生重, yssc 折算生食重, dw/zw 动物/植物蛋白 (guesses, see the function).
create table sj_yyfx_swxhmx (
    swxhmxid varchar primary key, yhid varchar, ajs_bb numeric, ajs_bin numeric, ajs_gan numeric, ajs_gu numeric,
    ajs_guang numeric, ajs_jie numeric, ajs_jing numeric, ajs_lai numeric, ajs_liang numeric, ajs_luo numeric,
    ajs_pu numeric, ajs_se numeric, ajs_si numeric, ajs_su numeric, ajs_td numeric, ajs_yl numeric, ajs_zl numeric,
    ajs_zu numeric, bbh timestamp, cb varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp, dbz numeric,
    dgc numeric, dl varchar, dw numeric, dwid varchar, gai numeric, hf numeric, hlbs numeric, jia numeric, lin numeric,
    mc varchar, mei numeric, meng numeric, na numeric, nks numeric, nl numeric, rj numeric, sc numeric, sf numeric,
    ssxw numeric, swid varchar, tie numeric, tong numeric, tshhw numeric, va numeric, vb1 numeric, vb12 numeric,
    vb2 numeric, vb6 numeric, vc numeric, vd numeric, ve numeric, xi numeric, xin numeric, xl varchar, ys numeric,
    yssc numeric, yyfxid varchar, zf numeric, zfs numeric, zl numeric, zt smallint default 0, zw numeric);

-- ---------------------------------------------------------------- working tables of 生成 (fxlx = 'qt', ChildHealthHandler.NutritionReport:316-497)
-- 指标临时表 IndicatorTemp / bSjyyfxzbtemp, key ssdcid: one row per survey, deleted and written again on each 生成
-- (ChildHealthHandler.NutritionReport:316-422): diners per meal (zc 早 zhc 午 wc 晚 dx 点心) and age band, rrs 折合人日数, zrrs their sum. All Convert.ToInt32.
-- Zc1213 etc. are written with capitals; PostgreSQL folds them to lower case.
create table sj_yyfx_zbtemp (
    ssdcid varchar primary key, yhid varchar, dx0 int, dx1011 int, dx1112 int, dx12 int, dx1213 int, dx13 int,
    dx16 int, dx18 int, dx20 int, dx23 int, dx34 int, dx45 int, dx450 int, dx5 int, dx56 int, dx60 int, dx67 int,
    dx78 int, dx89 int, dx910 int, rrs0 int, rrs1011 int, rrs1112 int, rrs12 int, rrs1213 int, rrs13 int, rrs16 int,
    rrs18 int, rrs20 int, rrs23 int, rrs34 int, rrs45 int, rrs450 int, rrs5 int, rrs56 int, rrs60 int, rrs67 int,
    rrs78 int, rrs89 int, rrs910 int, wc0 int, wc1011 int, wc1112 int, wc12 int, wc1213 int, wc13 int, wc16 int,
    wc18 int, wc20 int, wc23 int, wc34 int, wc45 int, wc450 int, wc5 int, wc56 int, wc60 int, wc67 int, wc78 int,
    wc89 int, wc910 int, zc0 int, zc1011 int, zc1112 int, zc12 int, zc1213 int, zc13 int, zc16 int, zc18 int, zc20 int,
    zc23 int, zc34 int, zc45 int, zc450 int, zc5 int, zc56 int, zc60 int, zc67 int, zc78 int, zc89 int, zc910 int,
    zhc0 int, zhc1011 int, zhc1112 int, zhc12 int, zhc1213 int, zhc13 int, zhc16 int, zhc18 int, zhc20 int, zhc23 int,
    zhc34 int, zhc45 int, zhc450 int, zhc5 int, zhc56 int, zhc60 int, zhc67 int, zhc78 int, zhc89 int, zhc910 int,
    zrrs int);

-- 营养需求 NutrientDetail / bSjyyfxyyxq (ChildHealthHandler.NutritionReport:426-497): per age band with 人日数 > 0, the row of dm_yyfx_yyxq with each
-- double column multiplied by the band's 人日数, read back through JSON into NutrientDetail (so yyxqid, yhid, lb, ry, qsnl,
-- zznl, zt are the code row's), with ssdcid and bbh set. The code row's key yyxqid comes along, so the same yyxqid appears
-- once per survey: the primary key is (yyxqid, ssdcid); 生成 deletes the survey's rows (ssdcid and yhid) first.
-- Read as "select sum(<bm>) from sj_yyfx_yyxq where ssdcid=" (ChildHealthHandler.NutritionReport:539). Double columns as in dm_yyfx_yyxq.
create table sj_yyfx_yyxq (
    yyxqid varchar, yhid varchar, ajs_bb double precision, ajs_bin double precision, ajs_gan double precision,
    ajs_gu double precision, ajs_guang double precision, ajs_jie double precision, ajs_jing double precision,
    ajs_lai double precision, ajs_liang double precision, ajs_luo double precision, ajs_pu double precision,
    ajs_se double precision, ajs_si double precision, ajs_su double precision, ajs_td double precision,
    ajs_yl double precision, ajs_zl double precision, ajs_zu double precision, bbh timestamp, cjrq timestamp,
    dbz double precision, dgc double precision, gai double precision, gxrq timestamp, hf double precision,
    hlbs double precision, jia double precision, lb varchar, lin double precision, mei double precision,
    meng double precision, na double precision, nks double precision, nl double precision, qsnl double precision,
    ry varchar, sc smallint, sf double precision, ssdcid varchar, ssxw double precision, tie double precision,
    tong double precision, tshhw double precision, va double precision, vb1 double precision, vb12 double precision,
    vb2 double precision, vb6 double precision, vc double precision, vd double precision, ve double precision,
    xi double precision, xin double precision, ys double precision, zf double precision, zfs double precision,
    zt smallint default 0, zznl double precision, primary key (yyxqid, ssdcid));

-- ---------------------------------------------------------------- code tables
-- 评价标准值 NutrientStandard / bDmyyfxbzz, key bzzid: GetModelFilter "zt=0 and lb= and xm='yys_'|'nlly_'|'dbzly_'|'nlfb_'+code"
-- (ChildHealthHandler.NutritionReport:604/690/742/834); bzz1..3 compared with double values -> double. lb 儿童 / 成年.
create table dm_yyfx_bzz (
    bzzid varchar primary key, yhid varchar, bzz1 double precision, bzz2 double precision, bzz3 double precision,
    lb varchar, xm varchar, zt smallint default 0);

-- 推荐食物 DietAdvice / bDmyyfxtjsw, key tjswid: "zt=0 and ry='<lb>' and nl='<szn>' and bm= and bz='<pj>'" (ChildHealthHandler.NutritionReport:799); reads yys bz tjsw.
-- nl compared with ChildSurvey.szn (short).
create table dm_yyfx_tjsw (
    tjswid varchar primary key, yhid varchar, bm varchar, bz varchar, nl smallint, ry varchar, tjsw varchar,
    yys varchar, zt smallint default 0);

-- 推荐食谱 NutritionRecommendation / bDmyyfxyhdy, key yhdyid: "zt=0 and Cxmc= and Qsnl='<szn>'" (ChildHealthHandler.NutritionReport:815, ChildHealthHandler.NbnaAssessment:183),
-- serialized whole as tjspList; members besides cxmc, qsnl, zt are a guess (cb 餐别, mc 名称, nr 内容, xh, zznl).
create table dm_yyfx_yhdy (
    yhdyid varchar primary key, yhid varchar, cb varchar, cxmc varchar, mc varchar, nr varchar, qsnl smallint, xh int,
    zt smallint default 0, zznl smallint);

-- 营养素评价项目 (no model; ChildHealthHandler.NutritionReport:501 "select*from dm_yyfx_yypj where ypj=1 and zt=0 and lb='儿童'|'成年'" as JSON,
-- reads bm mc dw). bm is a nutrient code (list at the top): it names a column of vw_yyfx_view's 'sj_yyfx_fxbg_zb' row, of
-- sj_yyfx_yyxq, and with _n / _v of dm_yyfx_yyxq.
create table dm_yyfx_yypj (
    yypjid varchar primary key, yhid varchar, bm varchar, dw varchar, lb varchar, mc varchar, xh int, ypj smallint default 1,
    zt smallint default 0);

-- 营养需求标准 (no model; ChildHealthHandler.NutritionReport:432-456 and ChildHealthHandler.NutritionReport:502): per lb (儿童/成年), ry and age qsnl..zznl, the daily need of each
-- nutrient: <code> for a group (multiplied by 人日数 when 生成 for 'qt': only columns whose type reads as System.Double are
-- multiplied, so they are double precision), <code>_n for a boy/man and <code>_v for a girl/woman (read for 'gt' by the
-- survey's xb). Every column here other than the double ones goes through JSON into NutrientDetail (ChildHealthHandler.NutritionReport:489), so no
-- other nullable non-text column: qsnl/zznl are not null; sc (删除标记) is set to 0 and bbh/cjrq/gxrq to now there.
create table dm_yyfx_yyxq (
    yyxqid varchar primary key, yhid varchar, lb varchar, ry varchar, qsnl double precision not null default 0,
    zznl double precision not null default 0, sc smallint default 0, zt smallint default 0, bbh timestamp, cjrq timestamp,
    gxrq timestamp,
    nl double precision, nl_n double precision, nl_v double precision, sf double precision, sf_n double precision,
    sf_v double precision, dbz double precision, dbz_n double precision, dbz_v double precision, zf double precision,
    zf_n double precision, zf_v double precision, ssxw double precision, ssxw_n double precision,
    ssxw_v double precision, tshhw double precision, tshhw_n double precision, tshhw_v double precision,
    hf double precision, hf_n double precision, hf_v double precision, hlbs double precision, hlbs_n double precision,
    hlbs_v double precision, va double precision, va_n double precision, va_v double precision, vb1 double precision,
    vb1_n double precision, vb1_v double precision, vb2 double precision, vb2_n double precision,
    vb2_v double precision, nks double precision, nks_n double precision, nks_v double precision, vb6 double precision,
    vb6_n double precision, vb6_v double precision, vb12 double precision, vb12_n double precision,
    vb12_v double precision, ys double precision, ys_n double precision, ys_v double precision, vc double precision,
    vc_n double precision, vc_v double precision, vd double precision, vd_n double precision, vd_v double precision,
    ve double precision, ve_n double precision, ve_v double precision, jia double precision, jia_n double precision,
    jia_v double precision, na double precision, na_n double precision, na_v double precision, gai double precision,
    gai_n double precision, gai_v double precision, mei double precision, mei_n double precision,
    mei_v double precision, tie double precision, tie_n double precision, tie_v double precision,
    meng double precision, meng_n double precision, meng_v double precision, xin double precision,
    xin_n double precision, xin_v double precision, tong double precision, tong_n double precision,
    tong_v double precision, lin double precision, lin_n double precision, lin_v double precision, xi double precision,
    xi_n double precision, xi_v double precision, zfs double precision, zfs_n double precision, zfs_v double precision,
    dgc double precision, dgc_n double precision, dgc_v double precision, ajs_zl double precision,
    ajs_zl_n double precision, ajs_zl_v double precision, ajs_yl double precision, ajs_yl_n double precision,
    ajs_yl_v double precision, ajs_liang double precision, ajs_liang_n double precision, ajs_liang_v double precision,
    ajs_lai double precision, ajs_lai_n double precision, ajs_lai_v double precision, ajs_guang double precision,
    ajs_guang_n double precision, ajs_guang_v double precision, ajs_bb double precision, ajs_bb_n double precision,
    ajs_bb_v double precision, ajs_luo double precision, ajs_luo_n double precision, ajs_luo_v double precision,
    ajs_su double precision, ajs_su_n double precision, ajs_su_v double precision, ajs_se double precision,
    ajs_se_n double precision, ajs_se_v double precision, ajs_jie double precision, ajs_jie_n double precision,
    ajs_jie_v double precision, ajs_jing double precision, ajs_jing_n double precision, ajs_jing_v double precision,
    ajs_zu double precision, ajs_zu_n double precision, ajs_zu_v double precision, ajs_bin double precision,
    ajs_bin_n double precision, ajs_bin_v double precision, ajs_td double precision, ajs_td_n double precision,
    ajs_td_v double precision, ajs_gu double precision, ajs_gu_n double precision, ajs_gu_v double precision,
    ajs_gan double precision, ajs_gan_n double precision, ajs_gan_v double precision, ajs_pu double precision,
    ajs_pu_n double precision, ajs_pu_v double precision, ajs_si double precision, ajs_si_n double precision,
    ajs_si_v double precision);

-- ---------------------------------------------------------------- functions
-- yyfx_swsr(ssdcid): each food eaten in a survey's live days (sj_yyfx_jcdj zt=0, sj_yyfx_sw zt=0) with its food code row:
-- sc 登记生重 (sz), yssc 折算生食重 (scsz), zl the amount counted = scsz when weighed (> 0) else sz (询问法/记账法), and each
-- nutrient = zl * per-100-g value / 100. Protein by origin, from the food's 大类 dl (a guess, no column says it):
-- dw animal (肉 禽 畜 乳 奶 蛋 鱼 虾 蟹 贝 水产), zw plant (all other), dd beans (dl with 豆, part of zw).
create or replace function yyfx_swsr(p_ssdcid text)
returns table (cb text, swid text, mc text, dl text, xl text, sc numeric, yssc numeric, zl numeric,
    dw numeric, zw numeric, dd numeric,
    nl numeric, sf numeric, dbz numeric, zf numeric, ssxw numeric, tshhw numeric, hf numeric, hlbs numeric, va numeric, vb1 numeric,
    vb2 numeric, nks numeric, vb6 numeric, vb12 numeric, ys numeric, vc numeric, vd numeric, ve numeric, jia numeric, na numeric,
    gai numeric, mei numeric, tie numeric, meng numeric, xin numeric, tong numeric, lin numeric, xi numeric, zfs numeric, dgc numeric,
    ajs_zl numeric, ajs_yl numeric, ajs_liang numeric, ajs_lai numeric, ajs_guang numeric, ajs_bb numeric, ajs_luo numeric, ajs_su numeric, ajs_se numeric, ajs_jie numeric,
    ajs_jing numeric, ajs_zu numeric, ajs_bin numeric, ajs_td numeric, ajs_gu numeric, ajs_gan numeric, ajs_pu numeric, ajs_si numeric)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query
    select cast(sw.cb as text), cast(sw.swid as text), cast(coalesce(nullif(sw.swmc, ''), bm.mc) as text), cast(bm.dl as text), cast(bm.xl as text), coalesce(sw.sz, 0), coalesce(sw.scsz, 0), a.g,
           case when a.animal then a.g * coalesce(bm.dbz, 0) / 100 else 0 end,
           case when a.animal then 0 else a.g * coalesce(bm.dbz, 0) / 100 end,
           case when a.bean and not a.animal then a.g * coalesce(bm.dbz, 0) / 100 else 0 end,
           a.g * coalesce(bm.nl, 0) / 100,
           a.g * coalesce(bm.sf, 0) / 100,
           a.g * coalesce(bm.dbz, 0) / 100,
           a.g * coalesce(bm.zf, 0) / 100,
           a.g * coalesce(bm.ssxw, 0) / 100,
           a.g * coalesce(bm.tshhw, 0) / 100,
           a.g * coalesce(bm.hf, 0) / 100,
           a.g * coalesce(bm.hlbs, 0) / 100,
           a.g * coalesce(bm.va, 0) / 100,
           a.g * coalesce(bm.vb1, 0) / 100,
           a.g * coalesce(bm.vb2, 0) / 100,
           a.g * coalesce(bm.nks, 0) / 100,
           a.g * coalesce(bm.vb6, 0) / 100,
           a.g * coalesce(bm.vb12, 0) / 100,
           a.g * coalesce(bm.ys, 0) / 100,
           a.g * coalesce(bm.vc, 0) / 100,
           a.g * coalesce(bm.vd, 0) / 100,
           a.g * coalesce(bm.ve, 0) / 100,
           a.g * coalesce(bm.jia, 0) / 100,
           a.g * coalesce(bm.na, 0) / 100,
           a.g * coalesce(bm.gai, 0) / 100,
           a.g * coalesce(bm.mei, 0) / 100,
           a.g * coalesce(bm.tie, 0) / 100,
           a.g * coalesce(bm.meng, 0) / 100,
           a.g * coalesce(bm.xin, 0) / 100,
           a.g * coalesce(bm.tong, 0) / 100,
           a.g * coalesce(bm.lin, 0) / 100,
           a.g * coalesce(bm.xi, 0) / 100,
           a.g * coalesce(bm.zfs, 0) / 100,
           a.g * coalesce(bm.dgc, 0) / 100,
           a.g * coalesce(bm.ajs_zl, 0) / 100,
           a.g * coalesce(bm.ajs_yl, 0) / 100,
           a.g * coalesce(bm.ajs_liang, 0) / 100,
           a.g * coalesce(bm.ajs_lai, 0) / 100,
           a.g * coalesce(bm.ajs_guang, 0) / 100,
           a.g * coalesce(bm.ajs_bb, 0) / 100,
           a.g * coalesce(bm.ajs_luo, 0) / 100,
           a.g * coalesce(bm.ajs_su, 0) / 100,
           a.g * coalesce(bm.ajs_se, 0) / 100,
           a.g * coalesce(bm.ajs_jie, 0) / 100,
           a.g * coalesce(bm.ajs_jing, 0) / 100,
           a.g * coalesce(bm.ajs_zu, 0) / 100,
           a.g * coalesce(bm.ajs_bin, 0) / 100,
           a.g * coalesce(bm.ajs_td, 0) / 100,
           a.g * coalesce(bm.ajs_gu, 0) / 100,
           a.g * coalesce(bm.ajs_gan, 0) / 100,
           a.g * coalesce(bm.ajs_pu, 0) / 100,
           a.g * coalesce(bm.ajs_si, 0) / 100
    from sj_yyfx_jcdj jcdj
    inner join sj_yyfx_sw sw on sw.jcdjid = jcdj.jcdjid and sw.zt = 0
    left join dm_yyfx_swbm bm on bm.swid = sw.swid
    cross join lateral (select case when coalesce(sw.scsz, 0) > 0 then sw.scsz else coalesce(sw.sz, 0) end as g,
                               coalesce(bm.dl, '') ~ '(肉|禽|畜|乳|奶|蛋|鱼|虾|蟹|贝|水产)' as animal,
                               coalesce(bm.dl, '') ~ '豆' as bean) a
    where jcdj.ssdcid = p_ssdcid and jcdj.zt = 0;
end
$$;

-- 餐别编码 for the meal names of sj_yyfx_sw.cb / sj_yyfx_jcrs.cb; the 三餐供能比 standard is dm_yyfx_bzz xm = 'nlfb_' + code.
create or replace function yyfx_cbdm(p_cb text) returns varchar language sql immutable as $$
    select cast(case p_cb when '早餐' then 'zc' when '午餐' then 'zhc' when '晚餐' then 'wc' when '点心' then 'dx' else 'qt' end as varchar)
$$;

-- vw_yyfx_view (a procedure in the original despite its name): "exec vw_yyfx_view '<ssdcid>','<table>','<fxlx>','<fxff>'"
-- (ChildHealthHandler.NutritionReport:503/642/659/678/731/821), which the stand-in sends as select * from vw_yyfx_view(...). One function has one
-- row type, and the six callers read different columns, so it returns ONE WIDE ROW TYPE, the union of what they read, and
-- each table name fills the columns its caller reads (the rest null):
--   'sj_yyfx_fxbg_zb'    one row (always, also with no food): jcts, zrs (both parsed with Convert.ToInt32 on 保存, so int)
--                        and one column per nutrient code (the caller tests Columns.Contains(bm) and reads Rows[0][bm])
--   'sj_yyfx_swxhfn'     per food 大类: dl, zl, rj, nl (energy), bfb (percent of energy)
--   'sj_yyfx_swxhmx'     per food and meal: every column is sent to the page and posted back as FoodConsumptionDetail, so
--                        the columns carry that model's names (swid dl xl mc cb zl rj sc yssc dw zw and the nutrients);
--                        the extra ones (jcts zrs bm cbdm srl bfb) come along and are ignored when posted back
--   'sj_yyfx_fxbg_nlly'  蛋白质/脂肪/糖: bm (dbz/zf/tshhw, standard xm nlly_<bm>), mc, srl kcal (4/9/4 per g), bfb percent of their sum
--   'sj_yyfx_fxbg_dbzly' 动物蛋白 dw / 豆类蛋白 dd / 优质蛋白 yz (= dw + dd; ChildHealthHandler.NutritionReport:750 tests mc = '优质蛋白') / 其他蛋白 qt:
--                        bm (standard xm dbzly_<bm>), mc, srl g, bfb percent of all protein
--   'sj_yyfx_fxbg_nlfb'  per meal: cb, cbdm (standard xm nlfb_<cbdm>), srl kcal, bfb percent of energy
-- (json would have served all in one column, but the callers read named columns of the DataTable, so it can't.)
-- Amounts: sums over the survey's foods (yyfx_swsr), then "per person" with one factor for every caller so that srl,
-- rj and each nutrient are on the basis the caller compares them with:
--   fxlx 'gt' (one child): per day = total / days; zrs = 1. The caller compares with the daily need dm_yyfx_yyxq <code>_n/_v.
--   otherwise (group, 'qt'): total * days / 总人日数 (sj_yyfx_zbtemp.zrrs, written by the same 生成 just before); zrs =
--   that 总人日数. The caller's need is sum(sj_yyfx_yyxq.<code>) * days / 人日数 (ChildHealthHandler.NutritionReport:544), i.e. the weighted daily need
--   times the days, so intake on the same basis is per average diner over the survey's days.
-- jcts = the survey's live days (sj_yyfx_jcdj). fxff (分析方法) is taken and not needed: the amount counted (zl of
-- yyfx_swsr) is the weighed raw amount when there is one, else the registered raw weight. Values rounded to 2 places,
-- sums coalesced to 0 (the callers Convert.ToDouble them).
create or replace function vw_yyfx_view(p_ssdcid text, p_table text, p_type text, p_method text)
returns table (
    jcts int, zrs int, bm text, mc text, cb text, cbdm text, swid text, dl text, xl text, zl numeric, rj numeric,
    sc numeric, yssc numeric, dw numeric, zw numeric, srl numeric, bfb numeric, nl numeric, sf numeric, dbz numeric,
    zf numeric, ssxw numeric, tshhw numeric, hf numeric, hlbs numeric, va numeric, vb1 numeric, vb2 numeric,
    nks numeric, vb6 numeric, vb12 numeric, ys numeric, vc numeric, vd numeric, ve numeric, jia numeric, na numeric,
    gai numeric, mei numeric, tie numeric, meng numeric, xin numeric, tong numeric, lin numeric, xi numeric,
    zfs numeric, dgc numeric, ajs_zl numeric, ajs_yl numeric, ajs_liang numeric, ajs_lai numeric, ajs_guang numeric,
    ajs_bb numeric, ajs_luo numeric, ajs_su numeric, ajs_se numeric, ajs_jie numeric, ajs_jing numeric, ajs_zu numeric,
    ajs_bin numeric, ajs_td numeric, ajs_gu numeric, ajs_gan numeric, ajs_pu numeric, ajs_si numeric)
language plpgsql stable as $$
#variable_conflict use_column
declare
    v_days int;
    v_zrs int;
    v_f numeric;
begin
    select count(*) into v_days from sj_yyfx_jcdj j where j.ssdcid = p_ssdcid and j.zt = 0;
    if p_type = 'gt' then
        v_zrs := 1;
        v_f := 1.0 / greatest(v_days, 1);
    else
        select coalesce(max(t.zrrs), 0) into v_zrs from sj_yyfx_zbtemp t where t.ssdcid = p_ssdcid;
        v_f := case when v_zrs > 0 then cast(greatest(v_days, 1) as numeric) / v_zrs else 1 end;
    end if;

    if p_table = 'sj_yyfx_fxbg_zb' then
        return query
        select v_days, v_zrs, cast(null as text), cast(null as text), cast(null as text), cast(null as text),
           cast(null as text), cast(null as text), cast(null as text), round(coalesce(sum(r.zl), 0), 2),
           round(coalesce(sum(r.zl), 0) * v_f, 2), round(coalesce(sum(r.sc), 0), 2), round(coalesce(sum(r.yssc), 0), 2),
           round(coalesce(sum(r.dw), 0) * v_f, 2), round(coalesce(sum(r.zw), 0) * v_f, 2), cast(null as numeric),
           cast(null as numeric), round(coalesce(sum(r.nl), 0) * v_f, 2), round(coalesce(sum(r.sf), 0) * v_f, 2),
           round(coalesce(sum(r.dbz), 0) * v_f, 2), round(coalesce(sum(r.zf), 0) * v_f, 2),
           round(coalesce(sum(r.ssxw), 0) * v_f, 2), round(coalesce(sum(r.tshhw), 0) * v_f, 2),
           round(coalesce(sum(r.hf), 0) * v_f, 2), round(coalesce(sum(r.hlbs), 0) * v_f, 2),
           round(coalesce(sum(r.va), 0) * v_f, 2), round(coalesce(sum(r.vb1), 0) * v_f, 2),
           round(coalesce(sum(r.vb2), 0) * v_f, 2), round(coalesce(sum(r.nks), 0) * v_f, 2),
           round(coalesce(sum(r.vb6), 0) * v_f, 2), round(coalesce(sum(r.vb12), 0) * v_f, 2),
           round(coalesce(sum(r.ys), 0) * v_f, 2), round(coalesce(sum(r.vc), 0) * v_f, 2),
           round(coalesce(sum(r.vd), 0) * v_f, 2), round(coalesce(sum(r.ve), 0) * v_f, 2),
           round(coalesce(sum(r.jia), 0) * v_f, 2), round(coalesce(sum(r.na), 0) * v_f, 2),
           round(coalesce(sum(r.gai), 0) * v_f, 2), round(coalesce(sum(r.mei), 0) * v_f, 2),
           round(coalesce(sum(r.tie), 0) * v_f, 2), round(coalesce(sum(r.meng), 0) * v_f, 2),
           round(coalesce(sum(r.xin), 0) * v_f, 2), round(coalesce(sum(r.tong), 0) * v_f, 2),
           round(coalesce(sum(r.lin), 0) * v_f, 2), round(coalesce(sum(r.xi), 0) * v_f, 2),
           round(coalesce(sum(r.zfs), 0) * v_f, 2), round(coalesce(sum(r.dgc), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_zl), 0) * v_f, 2), round(coalesce(sum(r.ajs_yl), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_liang), 0) * v_f, 2), round(coalesce(sum(r.ajs_lai), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_guang), 0) * v_f, 2), round(coalesce(sum(r.ajs_bb), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_luo), 0) * v_f, 2), round(coalesce(sum(r.ajs_su), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_se), 0) * v_f, 2), round(coalesce(sum(r.ajs_jie), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_jing), 0) * v_f, 2), round(coalesce(sum(r.ajs_zu), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_bin), 0) * v_f, 2), round(coalesce(sum(r.ajs_td), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_gu), 0) * v_f, 2), round(coalesce(sum(r.ajs_gan), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_pu), 0) * v_f, 2), round(coalesce(sum(r.ajs_si), 0) * v_f, 2)
        from yyfx_swsr(p_ssdcid) r;
    elsif p_table = 'sj_yyfx_swxhfn' then
        return query
        select v_days, v_zrs, cast(null as text), cast(null as text), cast(null as text), cast(null as text),
           cast(null as text), coalesce(nullif(r.dl, ''), cast('其他' as text)), cast(null as text), round(sum(r.zl), 2),
           round(coalesce(sum(r.zl), 0) * v_f, 2), round(sum(r.sc), 2), round(sum(r.yssc), 2),
           round(coalesce(sum(r.dw), 0) * v_f, 2), round(coalesce(sum(r.zw), 0) * v_f, 2),
           round(coalesce(sum(r.nl), 0) * v_f, 2),
           case when t.nl > 0 then round(coalesce(sum(r.nl), 0) * 100 / t.nl, 2) else 0 end,
           round(coalesce(sum(r.nl), 0) * v_f, 2), round(coalesce(sum(r.sf), 0) * v_f, 2),
           round(coalesce(sum(r.dbz), 0) * v_f, 2), round(coalesce(sum(r.zf), 0) * v_f, 2),
           round(coalesce(sum(r.ssxw), 0) * v_f, 2), round(coalesce(sum(r.tshhw), 0) * v_f, 2),
           round(coalesce(sum(r.hf), 0) * v_f, 2), round(coalesce(sum(r.hlbs), 0) * v_f, 2),
           round(coalesce(sum(r.va), 0) * v_f, 2), round(coalesce(sum(r.vb1), 0) * v_f, 2),
           round(coalesce(sum(r.vb2), 0) * v_f, 2), round(coalesce(sum(r.nks), 0) * v_f, 2),
           round(coalesce(sum(r.vb6), 0) * v_f, 2), round(coalesce(sum(r.vb12), 0) * v_f, 2),
           round(coalesce(sum(r.ys), 0) * v_f, 2), round(coalesce(sum(r.vc), 0) * v_f, 2),
           round(coalesce(sum(r.vd), 0) * v_f, 2), round(coalesce(sum(r.ve), 0) * v_f, 2),
           round(coalesce(sum(r.jia), 0) * v_f, 2), round(coalesce(sum(r.na), 0) * v_f, 2),
           round(coalesce(sum(r.gai), 0) * v_f, 2), round(coalesce(sum(r.mei), 0) * v_f, 2),
           round(coalesce(sum(r.tie), 0) * v_f, 2), round(coalesce(sum(r.meng), 0) * v_f, 2),
           round(coalesce(sum(r.xin), 0) * v_f, 2), round(coalesce(sum(r.tong), 0) * v_f, 2),
           round(coalesce(sum(r.lin), 0) * v_f, 2), round(coalesce(sum(r.xi), 0) * v_f, 2),
           round(coalesce(sum(r.zfs), 0) * v_f, 2), round(coalesce(sum(r.dgc), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_zl), 0) * v_f, 2), round(coalesce(sum(r.ajs_yl), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_liang), 0) * v_f, 2), round(coalesce(sum(r.ajs_lai), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_guang), 0) * v_f, 2), round(coalesce(sum(r.ajs_bb), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_luo), 0) * v_f, 2), round(coalesce(sum(r.ajs_su), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_se), 0) * v_f, 2), round(coalesce(sum(r.ajs_jie), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_jing), 0) * v_f, 2), round(coalesce(sum(r.ajs_zu), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_bin), 0) * v_f, 2), round(coalesce(sum(r.ajs_td), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_gu), 0) * v_f, 2), round(coalesce(sum(r.ajs_gan), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_pu), 0) * v_f, 2), round(coalesce(sum(r.ajs_si), 0) * v_f, 2)
        from yyfx_swsr(p_ssdcid) r
        cross join (select coalesce(sum(y.nl), 0) as nl from yyfx_swsr(p_ssdcid) y) t
        group by coalesce(nullif(r.dl, ''), cast('其他' as text)), t.nl
        order by 8;
    elsif p_table = 'sj_yyfx_swxhmx' then
        return query
        select v_days, v_zrs, cast(null as text), r.mc, r.cb, cast(yyfx_cbdm(r.cb) as text), r.swid, r.dl, r.xl,
           round(sum(r.zl), 2), round(coalesce(sum(r.zl), 0) * v_f, 2), round(sum(r.sc), 2), round(sum(r.yssc), 2),
           round(coalesce(sum(r.dw), 0) * v_f, 2), round(coalesce(sum(r.zw), 0) * v_f, 2),
           round(coalesce(sum(r.nl), 0) * v_f, 2),
           case when t.nl > 0 then round(coalesce(sum(r.nl), 0) * 100 / t.nl, 2) else 0 end,
           round(coalesce(sum(r.nl), 0) * v_f, 2), round(coalesce(sum(r.sf), 0) * v_f, 2),
           round(coalesce(sum(r.dbz), 0) * v_f, 2), round(coalesce(sum(r.zf), 0) * v_f, 2),
           round(coalesce(sum(r.ssxw), 0) * v_f, 2), round(coalesce(sum(r.tshhw), 0) * v_f, 2),
           round(coalesce(sum(r.hf), 0) * v_f, 2), round(coalesce(sum(r.hlbs), 0) * v_f, 2),
           round(coalesce(sum(r.va), 0) * v_f, 2), round(coalesce(sum(r.vb1), 0) * v_f, 2),
           round(coalesce(sum(r.vb2), 0) * v_f, 2), round(coalesce(sum(r.nks), 0) * v_f, 2),
           round(coalesce(sum(r.vb6), 0) * v_f, 2), round(coalesce(sum(r.vb12), 0) * v_f, 2),
           round(coalesce(sum(r.ys), 0) * v_f, 2), round(coalesce(sum(r.vc), 0) * v_f, 2),
           round(coalesce(sum(r.vd), 0) * v_f, 2), round(coalesce(sum(r.ve), 0) * v_f, 2),
           round(coalesce(sum(r.jia), 0) * v_f, 2), round(coalesce(sum(r.na), 0) * v_f, 2),
           round(coalesce(sum(r.gai), 0) * v_f, 2), round(coalesce(sum(r.mei), 0) * v_f, 2),
           round(coalesce(sum(r.tie), 0) * v_f, 2), round(coalesce(sum(r.meng), 0) * v_f, 2),
           round(coalesce(sum(r.xin), 0) * v_f, 2), round(coalesce(sum(r.tong), 0) * v_f, 2),
           round(coalesce(sum(r.lin), 0) * v_f, 2), round(coalesce(sum(r.xi), 0) * v_f, 2),
           round(coalesce(sum(r.zfs), 0) * v_f, 2), round(coalesce(sum(r.dgc), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_zl), 0) * v_f, 2), round(coalesce(sum(r.ajs_yl), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_liang), 0) * v_f, 2), round(coalesce(sum(r.ajs_lai), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_guang), 0) * v_f, 2), round(coalesce(sum(r.ajs_bb), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_luo), 0) * v_f, 2), round(coalesce(sum(r.ajs_su), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_se), 0) * v_f, 2), round(coalesce(sum(r.ajs_jie), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_jing), 0) * v_f, 2), round(coalesce(sum(r.ajs_zu), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_bin), 0) * v_f, 2), round(coalesce(sum(r.ajs_td), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_gu), 0) * v_f, 2), round(coalesce(sum(r.ajs_gan), 0) * v_f, 2),
           round(coalesce(sum(r.ajs_pu), 0) * v_f, 2), round(coalesce(sum(r.ajs_si), 0) * v_f, 2)
        from yyfx_swsr(p_ssdcid) r
        cross join (select coalesce(sum(y.nl), 0) as nl from yyfx_swsr(p_ssdcid) y) t
        group by r.cb, r.swid, r.mc, r.dl, r.xl, t.nl
        order by position(yyfx_cbdm(r.cb) in 'zc zhc wc dx qt'), r.dl, r.mc, r.swid;
    elsif p_table = 'sj_yyfx_fxbg_nlly' then
        return query
        select v_days, v_zrs, x.bm, x.mc, cast(null as text), cast(null as text), cast(null as text), cast(null as text),
           cast(null as text), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), round(x.e * v_f, 2),
           case when s.tot > 0 then round(x.e * 100 / s.tot, 2) else 0 end, cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric)
        from (select coalesce(sum(y.dbz), 0) * 4 as p, coalesce(sum(y.zf), 0) * 9 as f, coalesce(sum(y.tshhw), 0) * 4 as c
              from yyfx_swsr(p_ssdcid) y) v
        cross join lateral (select v.p + v.f + v.c as tot) s
        cross join lateral (values (1, cast('dbz' as text), cast('蛋白质' as text), v.p), (2, 'zf', '脂肪', v.f),
                                   (3, 'tshhw', '糖', v.c)) x(xh, bm, mc, e)
        order by x.xh;
    elsif p_table = 'sj_yyfx_fxbg_dbzly' then
        return query
        select v_days, v_zrs, x.bm, x.mc, cast(null as text), cast(null as text), cast(null as text), cast(null as text),
           cast(null as text), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), round(x.g * v_f, 2),
           case when s.dbz > 0 then round(x.g * 100 / s.dbz, 2) else 0 end, cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric)
        from (select coalesce(sum(y.dbz), 0) as dbz, coalesce(sum(y.dw), 0) as dw, coalesce(sum(y.dd), 0) as dd
              from yyfx_swsr(p_ssdcid) y) s
        cross join lateral (values (1, cast('dw' as text), cast('动物蛋白' as text), s.dw), (2, 'dd', '豆类蛋白', s.dd),
                                   (3, 'yz', '优质蛋白', s.dw + s.dd), (4, 'qt', '其他蛋白', greatest(s.dbz - s.dw - s.dd, 0))) x(xh, bm, mc, g)
        order by x.xh;
    elsif p_table = 'sj_yyfx_fxbg_nlfb' then
        return query
        select v_days, v_zrs, cast(null as text), cast(null as text), r.cb, cast(yyfx_cbdm(r.cb) as text),
           cast(null as text), cast(null as text), cast(null as text), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           round(coalesce(sum(r.nl), 0) * v_f, 2),
           case when t.nl > 0 then round(coalesce(sum(r.nl), 0) * 100 / t.nl, 2) else 0 end, cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric), cast(null as numeric),
           cast(null as numeric), cast(null as numeric), cast(null as numeric)
        from yyfx_swsr(p_ssdcid) r
        cross join (select coalesce(sum(y.nl), 0) as nl from yyfx_swsr(p_ssdcid) y) t
        group by r.cb, t.nl
        order by position(yyfx_cbdm(r.cb) in 'zc zhc wc dx qt'), r.cb;
    end if;
end
$$;

-- code table of ChildHealthHandler.FoodCodes (食物编码; model FoodCode, class bDmyyfxswbm)

-- 营养分析食物编码（食物成分表） (FoodCode)
create table dm_yyfx_swbm (
    swid varchar(50) primary key, yhid varchar(50), ajs_bb numeric(12,4), ajs_bin numeric(12,4), ajs_gan numeric(12,4),
    ajs_gu numeric(12,4), ajs_guang numeric(12,4), ajs_jie numeric(12,4), ajs_jing numeric(12,4), ajs_lai numeric(12,4),
    ajs_liang numeric(12,4), ajs_luo numeric(12,4), ajs_pu numeric(12,4), ajs_se numeric(12,4), ajs_si numeric(12,4),
    ajs_su numeric(12,4), ajs_td numeric(12,4), ajs_yl numeric(12,4), ajs_zl numeric(12,4), ajs_zu numeric(12,4),
    bh varchar(50), dbz numeric(12,4), dgc numeric(12,4), dl varchar(50), gai numeric(12,4), hf numeric(12,4),
    hlbs numeric(12,4), jia numeric(12,4), lin numeric(12,4), mc varchar(100), mei numeric(12,4), meng numeric(12,4),
    na numeric(12,4), nks numeric(12,4), nl numeric(12,4), pysx varchar(100), sf numeric(12,4), ssxw numeric(12,4),
    tie numeric(12,4), tong numeric(12,4), tshhw numeric(12,4), va numeric(12,4), vb1 numeric(12,4), vb12 numeric(12,4),
    vb2 numeric(12,4), vb6 numeric(12,4), vc numeric(12,4), vd numeric(12,4), ve numeric(12,4), xi numeric(12,4),
    xin numeric(12,4), xl varchar(50), ys numeric(12,4), zf numeric(12,4), zfs numeric(12,4), zt smallint default 0);

-- nutrition analysis (营养分析) survey tables of ChildHealthHandler.DietarySurveys, ChildHealthHandler.MealRegisters
-- (models ChildSurvey, MealRecord, MealSurvey, MealDiner in src/BusinessLogic/NutritionTables.cs)
-- and the view vw_ssdc_gtetcx (ChildHealthHandler.MealRegisters:396).

-- 膳食调查 (ChildSurvey / bSjyyfxssdc, key ssdcid). Written by xwffxSave ChildHealthHandler.DietarySurveys:293-445 (fields from ssdjWriteModel
-- ChildHealthHandler.FoodCodes:30-72), deleted (zt=1) by xwffxDelete ChildHealthHandler.MealRegisters:122; listed by ChildSurveyGrid ChildHealthHandler.MealRegisters:278-432 (filters mc xb ry
-- szn szy etid lb fxff cxmc rq dwid), ChildHealthHandler.NbnaAssessment:96 (mc fbt fxff cxmc dwid). szn/szy/nl/yl: Convert.ToInt16 (ChildHealthHandler.FoodCodes:49-65).
create table sj_yyfx_ssdc (
    ssdcid varchar primary key, yhid varchar, bbh timestamp, cjczyid varchar, cjczyxm varchar, cjrq timestamp, csrq timestamp,
    cxmc varchar, dwid varchar, etid varchar, fbt varchar, fxff varchar, gxczyxm varchar, gxrq timestamp, lb varchar, mc varchar,
    nl smallint, rq timestamp, ry varchar, sc numeric, scczyid varchar, scczyxm varchar, scrq timestamp, sctx varchar,
    sgtz_pj varchar, szn smallint, szy smallint, tz numeric, xb varchar, yl smallint, zt smallint default 0);

-- 就餐登记, one row per survey day (MealRecord / bSjyyfxjcdj, key jcdjid): ChildHealthHandler.DietarySurveys:353-376 and jcdjSave ChildHealthHandler.DietarySurveys:483-731;
-- "该日已有就餐记录存在" checks ssdcid + CONVERT(varchar, rq, 23) (ChildHealthHandler.DietarySurveys:677).
create table sj_yyfx_jcdj (
    jcdjid varchar primary key, yhid varchar, bbh timestamp, cjczyid varchar, cjczyxm varchar, cjrq timestamp, dwid varchar,
    dx varchar, gxczyxm varchar, gxrq timestamp, rq timestamp, sctx varchar, ssdcid varchar, wc varchar, xqi varchar, zc varchar,
    zhc varchar, zt smallint default 0);

-- 就餐食物 (MealSurvey / bSjyyfxsw, key jcswid): swdjSave ChildHealthHandler.MealRegisters:19-120, jcdjSave ChildHealthHandler.DietarySurveys:606-672, swfhAction ChildHealthHandler.FoodCodes:114-150.
-- sz 生重, shz 熟重, syz 剩余量, scsz 折算生食重 = (shz - syz) * sz / shz (ChildHealthHandler.FoodCodes:134): C# double, kept as numeric.
-- fh 复核 is a bool (smallint 0/1).
create table sj_yyfx_sw (
    jcswid varchar primary key, yhid varchar, bbh timestamp, cb varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp,
    cm varchar, dwid varchar, fh smallint default 0, gxrq timestamp, jcdjid varchar, scsz numeric, shz numeric, swid varchar,
    swmc varchar, syz numeric, sz numeric, zt smallint default 0);

-- 就餐人数 (MealDiner / bSjyyfxjcrs, key jcdjrsid): per meal (cb 早餐/午餐/晚餐/点心), age nl (C# double: (double)szn,
-- ChildHealthHandler.DietarySurveys:562; compared with 1..60 at ChildHealthHandler.MealRegisters:597) and person group ry, rs diners. Rewritten by jcdjSave
-- ("delete ... where jcdjid=", ChildHealthHandler.DietarySurveys:551/578); read by ChildHealthHandler.MealRegisters:465/598 and ChildHealthHandler.NutritionReport:133.
create table sj_yyfx_jcrs (
    jcdjrsid varchar primary key, yhid varchar, bbh timestamp, cb varchar, cjczyid varchar, cjczyxm varchar, cjrq timestamp,
    dwid varchar, jcdjid varchar, lb varchar, nl numeric, rs int, ry varchar, zt smallint default 0);

-- vw_ssdc_gtetcx (个体儿童查询): ChildSurveyGrid with type=查询 and cxmc=et (ChildHealthHandler.MealRegisters:394-400):
--   "select ssdc.* from vw_ssdc_gtetcx ssdc inner join dm_xtgl_dwdm dwdm on ssdc.dwid=dwdm.dwid and dwdm.zt=0",
--   paged on ssdc.ssdcid, order by csrq desc; filters ssdc.mc xb ry szn szy etid lb fxff cxmc dwid, dwdm.dqid
--   (no zt filter is added there, so the view keeps live surveys only; no date filter in that branch).
-- One row per child: its latest live survey, as the twin branch for other groups keeps the latest survey per name
-- ("row_number() over (PARTITION by mc order by rq desc) ... rowid=1", ChildHealthHandler.MealRegisters:404). A child is its etid, or its
-- name when the survey has no etid; partitioned also by cxmc and fxff so the cxmc/fxff filters, applied after the view,
-- do not hide a child whose latest survey is of another kind (a guess).
-- Display columns as in the other branches (ChildHealthHandler.MealRegisters:408/418): sznl, fxwb (1 = analysis report exists), yyfxid; plus
-- kh, sfz_hm, lxdh of the child (MealRegistrationGrid adds sfz_hm and lxdh, ChildHealthHandler.MealRegisters:477-478).
-- NOTE: reads sj_yyfx_fxbg_zb (NutritionReportIndicator, the ChildHealthHandler.NutritionReport helper's table): create this view after it.
create view vw_ssdc_gtetcx as
select ssdc.ssdcid, ssdc.yhid, ssdc.bbh, ssdc.cjczyid, ssdc.cjczyxm, ssdc.cjrq, coalesce(ssdc.csrq, xse.csrq) as csrq,
       ssdc.cxmc, ssdc.dwid, ssdc.etid, ssdc.fbt, ssdc.fxff, ssdc.gxczyxm, ssdc.gxrq, ssdc.lb, ssdc.mc, ssdc.nl, ssdc.rq,
       ssdc.ry, ssdc.sc, ssdc.scczyid, ssdc.scczyxm, ssdc.scrq, ssdc.sctx, ssdc.sgtz_pj, ssdc.szn, ssdc.szy, ssdc.tz,
       ssdc.xb, ssdc.yl, ssdc.zt,
       jbzl.kh, xse.sfz_hm, xse.lxdh,
       fun_sznl(coalesce(ssdc.csrq, xse.csrq), localtimestamp, '2') as sznl,
       case when zb.yyfxid is not null then 1 else 0 end as fxwb, zb.yyfxid
from (select s.*, row_number() over (partition by s.cxmc, s.fxff, coalesce(nullif(s.etid, ''), s.mc)
                                     order by s.rq desc, s.cjrq desc) as rowid
      from sj_yyfx_ssdc s where s.zt = 0) ssdc
left join sj_et_xse xse on xse.etid = ssdc.etid and xse.zt = 0
left join sj_etbj_jbzl jbzl on jbzl.etid = ssdc.etid and jbzl.zt = 0
left join lateral (select z.yyfxid from sj_yyfx_fxbg_zb z where z.ssdcid = ssdc.ssdcid and z.zt = 0
                   order by z.cjrq desc limit 1) zb on true
where ssdc.rowid = 1;

-- 儿童早期发展（一）：神经心理、NBNA、20项、交流技能、DDST、智力测验、Gesell
-- 儿童早期发展 of ChildHealthHandler.NbnaAssessment, ChildHealthHandler.NeuromotorExam, ChildHealthHandler.DdstScreening: NBNA, 0～1岁神经运动20项, 交流技能检查表, DDST 发育测量, 多动症问卷明细 (ChildHealthHandler.AdhdScreening)
-- (models and b* classes in src/BusinessLogic/DevelopmentTables.cs). Bit columns are smallint.

-- 筛查项目主表 (AdhdScreening / bSjetzqfzpcxm, key pcid): NBNA ChildHealthHandler.NbnaAssessment:214-355 (pcdm etzqfz_sjxt_nbna), 神经运动20项 ChildHealthHandler.NeuromotorExam:26-143
-- (etzqfz_sjxt_20x), 多动症问卷 ChildHealthHandler.AdhdScreening:183-460 (etzqfz_xwpd_ddz_asq/_cbcl); fields from pcxmWriteModel ChildHealthHandler.NbnaAssessment:616-660 and ddzWriteModel
-- ChildHealthHandler.AdhdScreening:334-400: nl Convert.ToByte, yl (int)Convert.ToInt16 (ChildHealthHandler.AdhdScreening:344), nl_jztl_yl Convert.ToInt32, zjf Convert.ToDecimal.
-- Grids (ChildHealthHandler.NbnaAssessment:426-520, ChildHealthHandler.NeuromotorExam:202-285, ChildHealthHandler.AdhdScreening:462-566) filter pcxm.rq, pcjl, pcmc, pcdm, pcxm.zt and sort rq.
create table sj_etzqfz_pcxm (pcid varchar primary key, yhid varchar, bz varchar, cjczyxm varchar, cjrq timestamp, dwid varchar,
    etid varchar, gxczyxm varchar, gxrq timestamp, last_modified timestamp, nl smallint, nl_jztl_sznl varchar, nl_jztl_yl int,
    pcdm varchar, pcdw varchar, pcdwid varchar, pcjg varchar, pcjl varchar, pcmc varchar, pcys varchar, rq timestamp,
    sznl varchar, tjid varchar, ycqk varchar, yl int, yyrq timestamp, yyys varchar, zdjy varchar, zjf numeric,
    zt smallint default 0);

-- 筛查明细 (AdhdItem / bSjetzqfzpcmx, key sjid; table name from the class name): ChildHealthHandler.AdhdScreening:230-285, read by pcid order by xh (ChildHealthHandler.AdhdScreening:585).
-- xh (int)Convert.ToInt16, pf Convert.ToByte, ypc bool.
create table sj_etzqfz_pcmx (sjid varchar primary key, yhid varchar, bbh timestamp, dwid varchar, jg varchar, jl varchar,
    last_modified timestamp, mc varchar, pcdm varchar, pcid varchar, pf smallint, xh int, ypc smallint, zt smallint default 0);

-- NBNA 明细 (bSjetzqfzsjxtnbnapcmx, key sjid): ChildHealthHandler.NbnaAssessment:264-307, read by pcid order by xh (ChildHealthHandler.NbnaAssessment:554). xh Convert.ToInt16, pf Convert.ToByte.
create table sj_etzqfz_sjxt_nbna_pcmx (sjid varchar primary key, yhid varchar, bbh timestamp, bz varchar, dm varchar,
    dwid varchar, jg varchar, last_modified timestamp, lb varchar, mc varchar, pcid varchar, pf smallint, xh smallint,
    ypc smallint, zt smallint default 0);

-- 神经运动20项明细 (MotorItemDetail / bSjetzqfzsjxt20xmx, key sjid; table name from the class name): ChildHealthHandler.NeuromotorExam:75-117, read by pcid
-- order by xh (ChildHealthHandler.NeuromotorExam:332). xh Convert.ToInt16.
create table sj_etzqfz_sjxt_20xmx (sjid varchar primary key, yhid varchar, bbh timestamp, bz varchar, dm varchar, dwid varchar,
    jg varchar, jl varchar, last_modified timestamp, mc varchar, pcid varchar, xh smallint, ycqk varchar, ypc smallint,
    zt smallint default 0);

-- 交流技能检查表 (ExamListEntry / bSjetzqfzsjxtexlb, key pcid): xsesjExlbSave ChildHealthHandler.NeuromotorExam:382-452, etlbWriteModel ChildHealthHandler.NeuromotorExam:454-517
-- (ver = 2 literal: int; yl/yl2 Convert.ToByte or Convert.ToInt16; *_fys Convert.ToInt16; *_zl, zl, sg, tz Convert.ToDecimal);
-- grid ChildHealthHandler.DdstScreening:17-102 filters exlb.rq, pj_zl, pj_dj and sorts rq.
create table sj_etzqfz_sjxt_exlb (pcid varchar primary key, yhid varchar, bjzd varchar, bz varchar, cjczyxm varchar,
    cjrq timestamp, dt varchar, dwid varchar, dyd_fys smallint, dyd_zl numeric, etid varchar, fys smallint, gxczyxm varchar,
    gxrq timestamp, jxdz_fys smallint, jxdz_zl numeric, last_modified timestamp, nl smallint, nl_jztl_sznl varchar,
    nl_jztl_yl int, pcdw varchar, pcdwid varchar, pcys varchar, pj_dj varchar, pj_zl varchar, rq timestamp, rzsp_fys smallint,
    rzsp_zl numeric, sg numeric, sjxw_fys smallint, sjxw_zl numeric, sznl varchar, tz numeric, ver int, yl smallint,
    yl2 smallint, yy_fys smallint, yy_zl numeric, yyrq timestamp, yyys varchar, zcyl smallint, zdjy varchar, zl numeric,
    zt smallint default 0);

-- 儿童发育测量 DDST 主表 (ScreeningRecord4 / bSjetzqfzddst, key pcid): xseDdstSave ChildHealthHandler.DdstScreening:178-325, ddstWriteModel ChildHealthHandler.DdstScreening:336-389
-- (yl Convert.ToByte/ToInt16, yl_d Convert.ToDecimal); grid xseDdstGrid ChildHealthHandler.IntelligenceTests:80-180 filters ddst.rq, pcjl, ddst.etid and sorts rq.
create table sj_etzqfz_ddst (pcid varchar primary key, yhid varchar, bz varchar, cjczyxm varchar, cjrq timestamp, dwid varchar,
    etid varchar, last_modified timestamp, nl smallint, nl_jztl_sznl varchar, nl_jztl_yl int, pcdw varchar, pcdwid varchar,
    pcjl varchar, pcys varchar, rq timestamp, sznl varchar, yl smallint, yl_d numeric, yyrq timestamp, yyrq_xq varchar,
    yyys varchar, zdjy varchar, zt smallint default 0);

-- DDST 明细 (ScreeningItem / bSjetzqfzddstmx, key sjid; callers pass sjid first: ChildHealthHandler.DdstScreening:224, ChildHealthHandler.DdstScreening:413, ChildHealthHandler.IntelligenceTests:38):
-- ChildHealthHandler.DdstScreening:220-280, xseDdstXmSave ChildHealthHandler.DdstScreening:395-490 (xh Convert.ToInt32 at ChildHealthHandler.DdstScreening:439), read by pcid (ChildHealthHandler.IntelligenceTests:227). tg25/tg90 decimal, fych bool.
create table sj_etzqfz_ddstmx (sjid varchar primary key, yhid varchar, bbh timestamp, dwid varchar, fych smallint, jgdm varchar,
    last_modified timestamp, lbdm varchar, lbmc varchar, mc varchar, pcid varchar, pcjg varchar, tg25 numeric, tg90 numeric,
    xh int, zt smallint default 0);

-- DDST 常模 (code table, read only by SQL): ddstXmList ChildHealthHandler.DdstScreening:578-591 "select '' as sjid,lbdm,lbmc,xh,mc,ddstbz,tg25,tg75,tg90,xw,hs,ls,pcsj,
-- pcyl,yl1,yl2,pcsj_dw,xmmc ... where zt=0 and yhid=.. and '<月龄>' between yl1 and yl2 [and lbmc=..] [and tg25<='<月龄>']" (月龄 a double
-- such as 13.5); dfzbChart ChildHealthHandler.DdstScreening:621 "select distinct lbmc ... where zt=0" and dfzChildren ChildHealthHandler.DdstScreening:643 "select * ... where zt=0 and
-- lbmc=.." (reads xh, mc, tg25, tg75, tg90). tg*, yl1, yl2 numeric (compared with the month age; tg25/tg90 go to ScreeningItem decimals).
-- The key name cmid is a guess (the code never reads it: it selects '' as sjid).
create table dm_etzqfz_ddstcm (cmid varchar(50) primary key, yhid varchar(50), lbdm varchar(50), lbmc varchar(100), xh int, mc varchar(500),
    ddstbz varchar(100), tg25 numeric(10,2), tg75 numeric(10,2), tg90 numeric(10,2), xw varchar(100), hs varchar(100), ls varchar(100),
    pcsj varchar(100), pcyl varchar(100), yl1 numeric(10,2), yl2 numeric(10,2), pcsj_dw varchar(20), xmmc varchar(200), zt smallint default 0);

-- dm_etzqfz_exlb_bjzd (交流技能保健指导, read by ChildHealthHandler.IntelligenceTests:305/329) is created further below.

-- 儿童早期发展：智力测验、智能发育筛查、Gesell 发育诊断 (ChildHealthHandler.IntelligenceTests, ChildHealthHandler.IntelligenceTestLists, ChildHealthHandler.GesellDiagnosis, ChildHealthHandler.AdhdScreening); models in src/BusinessLogic/IntelligenceAndGesellTables.cs
-- 智力测验 (TaskRecord): ChildHealthHandler.IntelligenceTests:342-600, ChildHealthHandler.IntelligenceTestLists:26-560; grids filter rwzc.rq/dl/zlpj/whcd/zy/xm/xb, sort rq
create table sj_etzqfz_rwzc (pcid varchar primary key, yhid varchar, bfdj numeric, bz varchar, cjczyxm varchar, cjrq timestamp,
    csrq timestamp, dl varchar, dwid varchar, dwmc varchar, etid varchar, iq varchar, jssj timestamp, kssj timestamp,
    last_modified timestamp, nl smallint, pcdw varchar, pcdwid varchar, pcys varchar, rq timestamp, sznl varchar, whcd varchar,
    xb varchar, xl varchar, xm varchar, yl smallint, ys varchar, zf smallint, zldj smallint, zlpj varchar, zt smallint, zy varchar);
-- 智力测验明细 (TaskItem): read by pcid and zt=0
create table sj_etzqfz_rwzcmx (sjid varchar primary key, yhid varchar, dwid varchar, pcid varchar, th smallint,
    z1_da smallint, z1_df smallint, z2_da smallint, z2_df smallint, z3_da smallint, z3_df smallint,
    z4_da smallint, z4_df smallint, z5_da smallint, z5_df smallint, z6_da smallint, z6_df smallint, zt smallint);
-- 智能发育筛查 (YearlyRecord): ChildHealthHandler.IntelligenceTestLists:562-660, ChildHealthHandler.GesellDiagnosis:19-290; grid filters etznfz.rq/pgjg/pgwb
create table sj_etzqfz_zlcy_etznfz (pcid varchar primary key, yhid varchar, bjzd varchar, bz varchar, cjczyxm varchar, cjrq timestamp,
    csr varchar, dt_dyd varchar, dt_jxdz varchar, dt_shxw varchar, dt_synl varchar, dt_yy varchar, dtwb smallint, dwid varchar,
    dyd smallint, etid varchar, gxczyxm varchar, gxrq timestamp, jxdz smallint, jztl_sznl varchar, jztl_yl2 numeric,
    last_modified timestamp, nl smallint, pcdw varchar, pcdwid varchar, pcys varchar, pgjg varchar, pgsm varchar, pgwb smallint,
    rq timestamp, sg numeric, shxw smallint, synl smallint, sznl varchar, tz numeric, yl smallint, yl2 smallint, ysyj varchar,
    yy smallint, yyrq timestamp, yyys varchar, zcyl smallint, zl numeric, zs smallint, zt smallint);
-- Gesell 发育诊断 (sj_etzqfz_gesell): ChildHealthHandler.GesellDiagnosis:290-585, ChildHealthHandler.AdhdScreening:22-180; grid filters gesell.rq/wb
create table sj_etzqfz_gesell (pcid varchar primary key, yhid varchar, bjzd varchar, bz varchar, cjczyid varchar, cjrq timestamp,
    csr varchar, csrgx varchar, dwid varchar, dyd_fzs smallint, dyd_pj varchar, dyd_zl numeric, etid varchar, grsh_fzs smallint,
    grsh_pj varchar, grsh_zl smallint, gxczyxm varchar, gxrq timestamp, jxdz_fzs smallint, jxdz_pj varchar, jxdz_zl numeric,
    jztl_sznl varchar, jztl_yl numeric, jztl_zl smallint, last_modified timestamp, nldw varchar, rq timestamp, scdwid varchar,
    scdwmc varchar, scys varchar, syx_fzs smallint, syx_pj varchar, syx_zl numeric, sznl varchar, wb smallint, yl smallint,
    yy_fzs smallint, yy_pj varchar, yy_zl smallint, yyrq timestamp, yyrq_xinq varchar, zc smallint, zl int, zt smallint);
create table sj_etzqfz_gesell_mx (sjid varchar primary key, yhid varchar, bz varchar, jl varchar, pcid varchar, sdid varchar,
    xh smallint, xmid varchar, xmmc varchar, zt smallint);
create table sj_etzqfz_gesell_sd (sdid varchar primary key, yhid varchar, dl varchar, dldm varchar, dlmc varchar, hl smallint,
    pcid varchar, qd smallint, yl numeric, zl numeric, zt smallint);

-- 心理保健指导项目 by age: ChildHealthHandler.IntelligenceTests:260 "select distinct yl from bz_et_xlbzd where zt=0", ChildHealthHandler.IntelligenceTests:285 "select * ... where zt=0 and yl='..'";
-- written out as {"yl":"..","sjid":"..","xmmc":"..","xmlr":"..","fs":N} (fs unquoted, so numeric).
create table bz_et_xlbzd (sjid varchar(50) primary key, yl varchar(20), xmmc varchar(200), xmlr varchar(1000), fs int,
    zt smallint default 0);
-- 儿童早期发展 保健指导 by age and kind: ChildHealthHandler.IntelligenceTests:305 "select distinct lb ... where zt=0 and yl='..'",
-- ChildHealthHandler.IntelligenceTests:329 "select * ... where zt=0 and lb='..' and yl='..'"; written out as {"xh","sjid","lb","zd"}.
create table dm_etzqfz_exlb_bjzd (sjid varchar(50) primary key, yl varchar(20), lb varchar(100), xh int, zd text,
    zt smallint default 0);

-- 儿童早期发展（二）：行为与孤独症量表、注意、学习障碍、睡眠、感觉统合
-- 儿童早期发展评定（二）：气质测评、孤独症评定、社会生活能力评定、学习障碍评定 [_ET]（ChildHealthHandler.TemperamentAssessment, ChildHealthHandler.AutismAssessment, ChildHealthHandler.SocialLifeSkills, ChildHealthHandler.TemperamentScoring, ChildHealthHandler.TemperamentReport）
-- 气质测评（models PersonAssessment, sj_etzqfz_rgcy_qzlbmx; pgjg: filter of GetScreeningGrid ChildHealthHandler.TemperamentAssessment:391）
create table sj_etzqfz_rgcy_qzlb (pcid varchar primary key, yhid varchar, bbh timestamp, bz varchar, cjczyxm varchar, cjrq timestamp,
    dwid varchar, etid varchar, last_modified timestamp, lbdm varchar, lbmc varchar, nl smallint, nl_jztl_sznl varchar, nl_jztl_yl int,
    pcdw varchar, pcdwid varchar, pcys varchar, pgjg varchar, qzlx varchar, rq timestamp, scczyxm varchar, scnl varchar, scrq timestamp,
    sg numeric, sznl varchar, tz numeric,
    v1_jg numeric, v1_jl varchar, v2_jg numeric, v2_jl varchar, v3_jg numeric, v3_jl varchar, v4_jg numeric, v4_jl varchar,
    v5_jg numeric, v5_jl varchar, v6_jg numeric, v6_jl varchar, v7_jg numeric, v7_jl varchar, v8_jg numeric, v8_jl varchar,
    v9_jg numeric, v9_jl varchar, wb smallint, xb varchar, yl int, yl1 int, yl2 int, yyrq timestamp, yyys varchar, zdjy varchar,
    zt smallint default 0);
create table sj_etzqfz_rgcy_qzlbmx (sjid varchar primary key, yhid varchar, bbh timestamp, bsy smallint, dm varchar, dwid varchar,
    jg varchar, last_modified timestamp, lbdm varchar, mc varchar, pcid varchar, pf smallint, xh smallint, zt smallint default 0);
-- 气质常模（AssessmentStandard；zt: ChildHealthHandler.TemperamentReport:44）与气质类别保健指导（QualityRemarkItem；wd, lb, zt: GetCriteriaList ChildHealthHandler.TemperamentScoring:477-485）
create table dm_etzqfz_qzcm (lbid varchar primary key, yhid varchar, v1_pjz numeric, v2_pjz numeric, v3_pjz numeric, v4_pjz numeric,
    v5_pjz numeric, v6_pjz numeric, v7_pjz numeric, v8_pjz numeric, v9_pjz numeric, zt smallint default 0);
create table dm_etzqfz_bjzd_qzlb (dm varchar primary key, yhid varchar, bjzd varchar, bjzd_ex varchar, lb varchar, wd varchar,
    zt smallint default 0);
-- 测评方法代码（GetDispatchCodeGrid ChildHealthHandler.TemperamentReport:367-388: xmid, xh, mc, fldm, lb）
create table dm_etzqfz_pcffdm (xmid varchar primary key, yhid varchar, fldm varchar, lb varchar, mc varchar, xh int, zt smallint default 0);

-- 孤独症评定（sj_etzqfz_xwpd_gdz, sj_etzqfz_xwpd_gdzmx; ChildHealthHandler.AutismAssessment, ChildHealthHandler.MchatScreening）
create table sj_etzqfz_xwpd_gdz (pcid varchar primary key, yhid varchar, bbh timestamp, bz varchar, cjczyxm varchar, cjrq timestamp,
    dwid varchar, etid varchar, jf_gj int, jf_jw int, jf_yd int, jf_yy int, jf_zg int, last_modified timestamp, nl smallint,
    nl_jztl_sznl varchar, nl_jztl_yl int, pcdm varchar, pcdw varchar, pcdwid varchar, pcjl varchar, pcmc varchar, pcys varchar,
    rq timestamp, scczyxm varchar, scrq timestamp, sznl varchar, yl smallint, yyrq timestamp, yyys varchar, zdjy varchar, zjf int,
    zt smallint default 0);
create table sj_etzqfz_xwpd_gdzmx (sjid varchar primary key, yhid varchar, bbh timestamp, cz smallint, dwid varchar, jl varchar,
    last_modified timestamp, lb varchar, mc varchar, pcdm varchar, pcid varchar, pf smallint, xh smallint, zt smallint default 0);

-- 社会生活能力评定（AssessmentRecord, AssessmentDetail; ChildHealthHandler.SocialLifeSkills, ChildHealthHandler.TemperamentAssessment）
create table sj_etzqfz_xwpd_sm (pcid varchar primary key, yhid varchar, bjzd varchar, bz varchar, cf smallint, cjczyxm varchar,
    cjrq timestamp, csr varchar, df1 smallint, df2 smallint, df3 smallint, df4 smallint, df5 smallint, df6 smallint, dtwb smallint,
    dwid varchar, etid varchar, jztl_sznl varchar, jztl_yl smallint, last_modified timestamp, nl smallint, pcdw varchar, pcdwid varchar,
    pcys varchar, pgjg varchar, pgsm varchar, pgwb smallint, rq timestamp, scczyxm varchar, scrq timestamp, sg numeric, sznl varchar,
    yl smallint, ysyj varchar, yyrq timestamp, yyys varchar, zc_fz smallint, zf smallint, zt smallint default 0);
create table sj_etzqfz_xwpd_smmx (sjid varchar primary key, yhid varchar, df smallint, etid varchar, fz smallint, lb smallint,
    lbdm varchar, mc varchar, pcid varchar, xh smallint, xmid varchar, zt smallint default 0);
-- 社会生活能力量表题目（shllxmList ChildHealthHandler.TemperamentAssessment:94-121: sjid, fz, yl1, yl2, xh; lb, mc: the item's category and text, as the
-- detail rows carry them）
create table dm_etzqfz_shshnl (sjid varchar primary key, yhid varchar, fz smallint, lb smallint, mc varchar, xh int, yl1 int, yl2 int,
    zt smallint default 0);

-- 学习障碍评定（ChildRecord2, RecordDetail; ChildHealthHandler.AutismAssessment, ChildHealthHandler.SocialLifeSkills）
create table sj_etzqfz_xxza (pcid varchar primary key, yhid varchar, bz varchar, cjczyxm varchar, cjrq timestamp, csr varchar,
    csr_gx varchar, dwid varchar, etid varchar, jf_fyy smallint, jf_w1 smallint, jf_w2 smallint, jf_w3 smallint, jf_w4 smallint,
    jf_w5 smallint, jf_yy smallint, last_modified timestamp, nl smallint, pcdwid varchar, pcdwmc varchar, pcys varchar,
    pd_fyyza smallint, pd_xxza smallint, pd_yyza smallint, rq timestamp, scczyxm varchar, scrq timestamp, sznl varchar, wb smallint,
    yl smallint, zdjy varchar, zjf smallint, zt smallint default 0);
create table sj_etzqfz_xxzamx (sjid varchar primary key, yhid varchar, bbh timestamp, da varchar, df smallint, dwid varchar,
    etid varchar, pcid varchar, pcsj timestamp, th smallint, tmmc varchar, wdmc varchar, xmid varchar, xmid_f varchar,
    zt smallint default 0);
-- 学习障碍量表题目树（xxzaTmtree ChildHealthHandler.SocialLifeSkills:236-290: xmid_f=0 is compared as a number, so the ids are int; df is written
-- unquoted into JSON for lb=3, so it has a default）
create table dm_etzqfz_xxza (xmid int primary key, yhid varchar, xmid_f int default 0, th int, mc varchar, lb smallint,
    df int default 0, ty smallint default 0);

-- 气质测评评分（ChildHealthHandler.TemperamentScoring ScoreAssessment: exec proc_qzcppf 'pcid'，读一行 v1..v9）：每个维度 v1..v9（明细 dm）的得分 =
-- 该维度有评分且非"不适用"(bsy) 的题的评分之和 / 这些题的题数，保留两位小数 —— 与同一动作中按前端 data 现算的算法一致；
-- 没有可计分的题时为 0（调用方对每列都 Convert.ToDecimal，空值会使整次评分失败）
create or replace function proc_qzcppf(p_pcid text)
returns table (v1 numeric, v2 numeric, v3 numeric, v4 numeric, v5 numeric, v6 numeric, v7 numeric, v8 numeric, v9 numeric)
language sql stable as $$
    select coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v1' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v1' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v2' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v2' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v3' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v3' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v4' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v4' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v5' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v5' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v6' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v6' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v7' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v7' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v8' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v8' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0),
           coalesce(round(cast(sum(mx.pf) filter (where mx.dm = 'v9' and coalesce(mx.bsy, 0) <> 1) as numeric)
                / nullif(count(*) filter (where mx.dm = 'v9' and coalesce(mx.bsy, 0) <> 1), 0), 2), 0)
    from sj_etzqfz_rgcy_qzlbmx mx
    where mx.pcid = p_pcid and mx.zt = 0 and mx.pf is not null
$$;

-- 睡眠习惯问卷、问卷明细、题目代码；感觉统合评定与常模（src/BusinessLogic/SleepAndSensoryTables.cs）
create table sj_etzqfz_smws_smxgwj (pcid varchar primary key, yhid varchar, bbh timestamp, bjzt varchar, bzbb varchar, cjczyxm varchar,
    cjrq timestamp, df int, dtwb smallint, dwid varchar, etid varchar, jcdwid varchar, jcdwmc varchar, jcys varchar, jcysid varchar,
    last_modified timestamp, nl smallint, pcsj timestamp, pj varchar, qt varchar, scczyid varchar, scczyxm varchar, scrq timestamp,
    smsj_pj_f smallint, smsj_pj_s smallint, smsj_ps_f smallint, smsj_ps_s smallint, smsj_zm_f smallint, smsj_zm_s smallint,
    sznl varchar, xinqi varchar, yl int, yszd varchar, yyrq timestamp, zt smallint);
create table sj_etzqfz_smws_smxgwjmx (mxid varchar primary key, yhid varchar, cz_czyid varchar, czsj timestamp, df smallint,
    last_modified timestamp, lbdm varchar, pcid varchar, qz_mc varchar, qz_z smallint, smxgwtid varchar, wt varchar, xh int, zt smallint);
create table dm_etzqfz_smxgwt (smxgwtid varchar primary key, yhid varchar, bzbb varchar, da1 varchar, da2 varchar, da3 varchar,
    da4 varchar, da5 varchar, df_da1 smallint, df_da2 smallint, df_da3 smallint, df_da4 smallint, df_da5 smallint, lbdm varchar,
    lbmc varchar, wt varchar, xh int, yl1 int, yl2 int, zldm varchar, zlmc varchar, zt smallint);
create table sj_etzqfz_gjth (pcid varchar primary key, yhid varchar, bbh timestamp, bjzt varchar, btg_bzf int, btg_ysf int, bzbb varchar,
    cjczyxm varchar, cjfy_bzf int, cjfy_ysf int, cjrq timestamp, dlet_bzf int, dlet_ysf int, dtwb smallint, dwid varchar, etid varchar,
    jcdwid varchar, jcdwmc varchar, jcys varchar, jcysid varchar, last_modified timestamp, nl smallint, pcsj timestamp, pj_btg varchar,
    pj_cjfy varchar, pj_dlet varchar, pj_qtgl varchar, pj_xxnl varchar, qt varchar, qtgl_bzf int, qtgl_ysf int, scczyid varchar,
    scczyxm varchar, scrq timestamp, sznl varchar, xinqi varchar, xxnl_bzf int, xxnl_ysf int, yl int, yszd varchar, yyrq timestamp,
    zf_bzf int, zf_ysf int, zt smallint);
-- yl1、yl2、zt：ChildHealthHandler.MchatScreening 的查询条件（月龄 between yl1 and yl2, zt=0），模型中没有
create table dm_etzqfz_gjthcm (cmid varchar primary key, yhid varchar, btg_ysf int, bzf int, cjfy_ysf int, qtgl_ysf int, xxnl_ysf int,
    yl1 numeric, yl2 numeric, zt smallint);

-- 新生儿疾病筛查：血卡、送检、检验结果、不合格卡、随访、阳性儿、通知
-- 新生儿疾病筛查 (sj_etbj_xsesc) [_FN]: models in src/BusinessLogic/NewbornScreeningTables.cs
-- bool fields are smallint (the SQL compares kyyx=1, jjcx=1, yqcx=1, zh=1, zh_suc=0 ...).

-- 丈夫（父亲）个人信息 (FatherInfo, bSjfybjgrxxar)
create table sj_fybj_grxx_ar (
    grid varchar primary key, yhid varchar, bz varchar, csrq timestamp, fn_grid varchar, fn_gx varchar, gj varchar,
    hkdz_arrdqid varchar, hkdz_dqfhmc varchar, hkdz_dqid varchar, hkdz_mx varchar, jtzz_arrdqid varchar,
    jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar, last_modified timestamp, mz varchar, sfz_hm varchar,
    sfz_lx varchar, whcd varchar, xb varchar, xm varchar, zt smallint);

-- 采血卡 (sj_xsesc_cxk, bSjxsesccxk)
create table sj_xsesc_cxk (
    xkid varchar primary key, yhid varchar, cah numeric, cah_jg varchar, ch numeric, ch_jg varchar, csrq timestamp,
    cstz numeric, csyz varchar, csyz2 int, cxdwid varchar, cxdwmc varchar, cxsj timestamp, cxys varchar, cxysid varchar,
    czn smallint, dwid varchar, etid varchar, fmfs varchar, fq_grid varchar, fq_lxdh varchar, fyje numeric, fylx varchar,
    g6pd numeric, g6pd_jg varchar, jcjl varchar, jcjl_sj timestamp, jjcx smallint, jjcx_djr varchar, jjcx_djrid varchar,
    jjcx_djrq timestamp, jjcx_sm varchar, jtzz_arrdqid varchar, jtzz_dqfhmc varchar, jtzz_dqid varchar, jtzz_mx varchar,
    kyyx smallint, kyyx_qzsj timestamp, last_modified timestamp, lrrq timestamp, lrys varchar, lrysid varchar,
    mq_grid varchar, mq_lxdh varchar, mqjk smallint, pku numeric, pku_jg varchar, qzyx smallint, qzyx_qzsj timestamp,
    scbh varchar, sybh varchar, xb varchar, xbdx varchar, xbgs int, xkbh varchar, xklx varchar, xm varchar,
    yqcx smallint, yqcx_djr varchar, yqcx_djrid varchar, yqcx_djrq timestamp, yqcx_sm varchar, yqcx_yydwid varchar,
    yqcx_yydwmc varchar, yqcx_yyrq timestamp, zh smallint, zh_djsj timestamp, zh_dyb varchar, zh_dybid varchar,
    zh_suc smallint, zt smallint);

-- 随访登记 (sj_xsesc_sfdj, bSjxsescsfdj); xkid is the card's xkid, or the case's zaid for 阳性儿随访
create table sj_xsesc_sfdj (
    sfid varchar primary key, yhid varchar, bzsm varchar, dwid varchar, last_modified timestamp, sffs varchar,
    sflx varchar, sfqk varchar, sfrq timestamp, sfsm varchar, sfys varchar, sfysid varchar, sfyy varchar,
    sfyyid varchar, xkid varchar, yyrq timestamp, zt smallint);

-- 实验血卡 (sj_xsesc_syxk, bSjxsescsyxk); no cxdwid/cxsj/xklx/shzt here: sj_etbj_xsesc.CardStatistics joins it to cxk and names those unqualified
create table sj_xsesc_syxk (
    syid varchar primary key, yhid varchar, bh varchar, cah numeric, cah_jg varchar, ch numeric, ch_jg varchar,
    dwid varchar, g6pd numeric, g6pd_jg varchar, jcjl varchar, last_modified timestamp, pch varchar, ph varchar,
    pku numeric, pku_jg varchar, shsj timestamp, shys varchar, shysid varchar, syyx smallint, xkid varchar, zt smallint);

-- 血卡递送单 (sj_xsesc_xkds, bSjxsescxkds)
create table sj_xsesc_xkds (
    dsid varchar primary key, yhid varchar, bzsm varchar, ds_dsdh varchar, ds_dwid varchar, ds_dwmc varchar,
    ds_xkzs int, ds_ys varchar, ds_ys_lxdh varchar, ds_ysid varchar, dslx varchar, dsrq timestamp, dwid varchar,
    js smallint, js_bzsm varchar, js_dwid varchar, js_dwmc varchar, js_sj timestamp, js_status varchar, js_ys varchar,
    js_ysid varchar, last_modified timestamp, zt smallint);

-- 血卡递送明细 (sj_xsesc_xkds_mx, bSjxsescxkdsmx): one row per card of a sending; no key column of its own
create table sj_xsesc_xkds_mx (
    dsid varchar, yhid varchar, dwid varchar, last_modified timestamp, xkid varchar, zt smallint);

-- 不合格血卡登记 (UnqualifiedRecord, bSjxsescbhgxk)
create table sj_xsesc_bhgxk (
    djid varchar primary key, yhid varchar, bhgyy varchar, clfs varchar, csrq timestamp, cstz numeric, csyz varchar,
    csyz2 int, cxdwid varchar, cxdwmc varchar, cxsj timestamp, cxys varchar, cxysid varchar, djdwid varchar,
    djdwmc varchar, djrq timestamp, djys varchar, djysid varchar, etid varchar, last_modified timestamp, xb varchar,
    xkid varchar, xklx varchar, xm varchar, zt smallint);

-- 产科分娩登记: joined on ckid to the newborn register and on grid to sj_fybj_grxx (xsesc.cs:343, sj_etbj_xsesc.CardPrintAndPhoto:198);
-- it has none of tz, jtzz_* (etJbzlInit names them unqualified)
create table sj_ycf_ck_fmdj (
    ckid varchar primary key, yhid varchar, dwid varchar, grid varchar, zt smallint default 0);


-- 产科新生儿登记 (sj_ycf_ck_xsedj, bSjycfckxsedj): model fields plus ckid (join to fmdj), dwid and zt (ChildHealthHandler.CardMerging, xsesc.cs)
create table sj_ycf_ck_xsedj (
    etid varchar(50) primary key, yhid varchar(50), dwid varchar(50), ckid varchar(50), cssj timestamp, csyz varchar,
    csyz2 int, tz numeric, xb varchar, xm varchar, zt smallint default 0);

-- 实验血卡列表 (syxkSearch: select * ... sort sybh, key etid; where pch / shzt like '已审核%' / '未审核%';
-- cxkListSearch: xkid where shzt like '%已审核%'). A card is 已审核 once shsj is stamped (AuditTestCards clears it on
-- withdrawal). The grid rows are posted back as BloodCardRecord (syxkSave, AuditTestCards), whose JSON names are
-- matched case-insensitively: the columns userid ... reviewstatus carry the same values under those names.
create view vw_sj_xsesc_syxk as
select syxk.syid, syxk.yhid, syxk.xkid, syxk.pch, syxk.ph, syxk.bh, cxk.sybh, cxk.xkbh, cxk.etid, cxk.xm, cxk.xb,
       cxk.csrq, cxk.xklx, cxk.cxsj, cxk.cxdwid, cxk.cxdwmc, cxk.cxys,
       syxk.pku, syxk.pku_jg, syxk.ch, syxk.ch_jg, syxk.g6pd, syxk.g6pd_jg, syxk.cah, syxk.cah_jg, syxk.jcjl, syxk.syyx,
       syxk.shsj, syxk.shys, syxk.shysid, syxk.dwid, syxk.last_modified,
       cast(case when syxk.shsj is null then '未审核' else '已审核' end as varchar) as shzt,
       syxk.yhid as userid, syxk.syid as screeningid, syxk.xkid as enrollmentid, syxk.pch as batchno,
       syxk.ph as lotnumber, syxk.bh as code, cxk.etid as childid,
       syxk.pku as pkuresult, syxk.pku_jg as pkujudgement, syxk.ch as chresult, syxk.ch_jg as chjudgement,
       syxk.g6pd as g6pdresult, syxk.g6pd_jg as g6pdjudgement, syxk.cah as cahresult, syxk.cah_jg as cahjudgement,
       syxk.jcjl as detectionlevel,
       cast(case when syxk.shsj is null then '未审核' else '已审核' end as varchar) as reviewstatus
from sj_xsesc_syxk syxk
inner join sj_xsesc_cxk cxk on cxk.xkid = syxk.xkid and cxk.zt = 0
where syxk.zt = 0;

-- 新生儿筛查事务中心的待办事项 of one unit, dates in [p_d1, p_d2) where given (null: no bound):
--   dcxk 待采血  newborns registered at the unit (sj_ycf_ck_xsedj) with no open card (as cxkListSearch 'dcxet'), on cssj
--   xkbh 血卡不合格 open unqualified cards collected or registered by the unit, not yet collected again, on djrq
--   dfc  待复采  open suspect-positive cards (kyyx=1) collected by the unit with no later open card of the child, on kyyx_qzsj
--   dsf  待随访  the child's latest positive case (sj_xsesc_yxeza) of the unit, open and with no follow-up (as yxeList 'dsf'), on jdrq
-- plpgsql so that sj_xsesc_yxeza (another model's table) is looked up when it runs, not when this is made.
create or replace function fun_xsesc_swzx_dbsx(p_dwid text, p_d1 timestamp, p_d2 timestamp)
returns table (lx varchar, etid varchar, xkid varchar, xm varchar, xb varchar, csrq timestamp, rq timestamp, nr varchar)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query
    select cast('dcxk' as varchar), cast(x.etid as varchar), cast(null as varchar), cast(x.xm as varchar), cast(x.xb as varchar),
           x.cssj, x.cssj, cast('待采血' as varchar)
    from sj_ycf_ck_xsedj x
    where x.zt = 0 and x.dwid = p_dwid
      and not exists (select 1 from sj_xsesc_cxk c where c.zt = 0 and c.etid = x.etid)
      and (p_d1 is null or x.cssj >= p_d1) and (p_d2 is null or x.cssj < p_d2)
    union all
    select cast('xkbh' as varchar), cast(b.etid as varchar), cast(b.xkid as varchar), cast(b.xm as varchar), cast(b.xb as varchar),
           b.csrq, b.djrq, cast('血卡不合格：' || coalesce(b.bhgyy, '') as varchar)
    from sj_xsesc_bhgxk b
    where b.zt = 0 and (b.cxdwid = p_dwid or b.djdwid = p_dwid)
      and not exists (select 1 from sj_xsesc_cxk c where c.zt = 0 and c.etid = b.etid and c.cxsj > b.cxsj)
      and (p_d1 is null or b.djrq >= p_d1) and (p_d2 is null or b.djrq < p_d2)
    union all
    select cast('dfc' as varchar), cast(k.etid as varchar), cast(k.xkid as varchar), cast(k.xm as varchar), cast(k.xb as varchar),
           k.csrq, k.kyyx_qzsj, cast('可疑阳性待召回复采' as varchar)
    from sj_xsesc_cxk k
    where k.zt = 0 and k.kyyx = 1 and k.cxdwid = p_dwid
      and not exists (select 1 from sj_xsesc_cxk c where c.zt = 0 and c.etid = k.etid and c.cxsj > k.cxsj)
      and (p_d1 is null or k.kyyx_qzsj >= p_d1) and (p_d2 is null or k.kyyx_qzsj < p_d2)
    union all
    select cast('dsf' as varchar), cast(z.etid as varchar), cast(z.zaid as varchar), cast(z.xm as varchar), cast(z.xb as varchar),
           z.csrq, z.jdrq, cast('阳性儿待随访' as varchar)
    from (select row_number() over (partition by a.etid order by a.jdrq desc) as rowid, a.* from sj_xsesc_yxeza a) z
    where z.rowid = 1 and z.zt = 0 and z.dwid = p_dwid
      and not exists (select 1 from sj_xsesc_sfdj s where s.zt = 0 and s.xkid = z.zaid)
      and (p_d1 is null or z.jdrq >= p_d1) and (p_d2 is null or z.jdrq < p_d2);
end $$;

-- exec proc_xsesc_swzx 'type','dwid','rq1','rq2 (exclusive, already +1 day)','ryid' (swzxDataLoad, xsesc.cs:67).
-- One result set whose columns serve every type (the others are null):
--   datatatol: one row, the counts dcxks, xkbhs, dfcs, dsfs of the to-do items above;
--   linechart: one row per month yf (1-12) of the range, or of this year without one: cards collected (xkcjs, on cxsj),
--              children found suspect (kyyxes, on kyyx_qzsj) and confirmed positive (yxes, on qzyx_qzsj) among the unit's
--              cards, and follow-ups made by the unit (sfrc, sj_xsesc_sfdj.sfyyid, on sfrq); never null;
--   tzxxdata:  the reminders, one row per kind of to-do item with items (lx, its count column, nr);
--   any other: the to-do items as a list, of that kind when type is dcxk, xkbh, dfc or dsf, else all, newest first.
-- The second result set (msgdata, read for tzxxdata) comes from proc_xsesc_swzx_2 (after sj_fybj_tzxx), which the stand-in selects too.
create or replace function proc_xsesc_swzx(p_type text, p_dwid text, p_rq1 text, p_rq2 text, p_ryid text)
returns table (lx varchar, yf int, xkcjs int, kyyxes int, yxes int, sfrc int, dcxks int, xkbhs int, dfcs int, dsfs int,
               etid varchar, xkid varchar, xm varchar, xb varchar, csrq timestamp, rq timestamp, nr varchar)
language plpgsql stable as $$
#variable_conflict use_column
declare
    d1 timestamp := cast(nullif(trim(p_rq1), '') as timestamp);
    d2 timestamp := cast(nullif(trim(p_rq2), '') as timestamp);
    m1 timestamp := date_trunc('month', coalesce(d1, date_trunc('year', localtimestamp)));
    m2 timestamp := coalesce(d2, date_trunc('year', localtimestamp) + interval '1 year');
begin
    if p_type = 'datatatol' then
        return query
        select cast('datatatol' as varchar), cast(null as int), cast(null as int), cast(null as int), cast(null as int),
               cast(null as int),
               cast(count(*) filter (where t.lx = 'dcxk') as int), cast(count(*) filter (where t.lx = 'xkbh') as int),
               cast(count(*) filter (where t.lx = 'dfc') as int), cast(count(*) filter (where t.lx = 'dsf') as int),
               cast(null as varchar), cast(null as varchar), cast(null as varchar), cast(null as varchar),
               cast(null as timestamp), cast(null as timestamp), cast(null as varchar)
        from fun_xsesc_swzx_dbsx(p_dwid, d1, d2) t;
    elsif p_type = 'linechart' then
        return query
        select cast('linechart' as varchar), cast(extract(month from m.ms) as int),
               (select cast(count(*) as int) from sj_xsesc_cxk c
                 where c.zt = 0 and c.cxdwid = p_dwid and c.cxsj >= m.ms and c.cxsj < m.ms + interval '1 month'
                   and (d1 is null or c.cxsj >= d1) and c.cxsj < m2),
               (select cast(count(distinct c.etid) as int) from sj_xsesc_cxk c
                 where c.zt = 0 and c.cxdwid = p_dwid and c.kyyx = 1 and c.kyyx_qzsj >= m.ms and c.kyyx_qzsj < m.ms + interval '1 month'
                   and (d1 is null or c.kyyx_qzsj >= d1) and c.kyyx_qzsj < m2),
               (select cast(count(distinct c.etid) as int) from sj_xsesc_cxk c
                 where c.zt = 0 and c.cxdwid = p_dwid and c.qzyx = 1 and c.qzyx_qzsj >= m.ms and c.qzyx_qzsj < m.ms + interval '1 month'
                   and (d1 is null or c.qzyx_qzsj >= d1) and c.qzyx_qzsj < m2),
               (select cast(count(*) as int) from sj_xsesc_sfdj s
                 where s.zt = 0 and s.sfyyid = p_dwid and s.sfrq >= m.ms and s.sfrq < m.ms + interval '1 month'
                   and (d1 is null or s.sfrq >= d1) and s.sfrq < m2),
               cast(null as int), cast(null as int), cast(null as int), cast(null as int),
               cast(null as varchar), cast(null as varchar), cast(null as varchar), cast(null as varchar),
               cast(null as timestamp), cast(null as timestamp), cast(null as varchar)
        from generate_series(m1, m2 - interval '1 microsecond', interval '1 month') as m(ms)
        order by m.ms;
    elsif p_type = 'tzxxdata' then
        return query
        select cast(t.lx as varchar), cast(null as int), cast(null as int), cast(null as int), cast(null as int), cast(null as int),
               cast(case when t.lx = 'dcxk' then t.n end as int), cast(case when t.lx = 'xkbh' then t.n end as int),
               cast(case when t.lx = 'dfc' then t.n end as int), cast(case when t.lx = 'dsf' then t.n end as int),
               cast(null as varchar), cast(null as varchar), cast(null as varchar), cast(null as varchar),
               cast(null as timestamp), cast(null as timestamp),
               cast(case t.lx when 'dcxk' then '待采血儿童 ' when 'xkbh' then '不合格血卡 ' when 'dfc' then '待复采儿童 '
                    else '待随访阳性儿 ' end || t.n || case when t.lx = 'xkbh' then ' 张' else ' 人' end as varchar)
        from (select d.lx, count(*) as n from fun_xsesc_swzx_dbsx(p_dwid, d1, d2) d group by d.lx) t
        order by case t.lx when 'dcxk' then 1 when 'xkbh' then 2 when 'dfc' then 3 else 4 end;
    else
        return query
        select d.lx, cast(null as int), cast(null as int), cast(null as int), cast(null as int), cast(null as int),
               cast(null as int), cast(null as int), cast(null as int), cast(null as int),
               d.etid, d.xkid, d.xm, d.xb, d.csrq, d.rq, d.nr
        from fun_xsesc_swzx_dbsx(p_dwid, d1, d2) d
        where coalesce(p_type, '') not in ('dcxk', 'xkbh', 'dfc', 'dsf') or d.lx = p_type
        order by d.rq desc;
    end if;
end $$;

-- 新生儿疾病筛查 part 2 (sj_etbj_xsesc.LabAudit, sj_etbj_xsesc.CardDispatch, sj_etbj_xsesc.PositiveCases, sj_etbj_xsesc.PositiveFollowUps, sj_etbj_xsesc.CardStatistics, sj_etbj_xsesc.CardPrintAndPhoto): positive cases, notices, signatures, query views, region name function.
-- Models in src/BusinessLogic/PositiveCaseTables.cs. Loaded after compat.sql and the newborn screening tables above (part 1).
-- bool fields are smallint (the SQL compares ja=0, fc=1, zl=1 ...). No column that these files read is missing from the
-- tables above, so there are no alter lines.

-- 阳性儿专案 (sj_xsesc_yxeza, bSjxsescyxeza) [_FN]
create table sj_xsesc_yxeza (
    zaid varchar primary key, yhid varchar, cah numeric, cah_jg varchar, ch numeric, ch_jg varchar, csrq timestamp,
    cstz numeric, csyz varchar, csyz2 int, cxdwid varchar, cxdwmc varchar, cxsj timestamp, cxys varchar, cxysid varchar,
    dabh varchar, dwid varchar, etid varchar, fc smallint, fc_fcdwmc varchar, fc_fcsj timestamp, fq_grid varchar,
    fq_lxdh varchar, g6pd numeric, g6pd_jg varchar, ja smallint, ja_dwid varchar, ja_dwmc varchar, ja_sj timestamp,
    ja_ys varchar, ja_ysid varchar, ja_yy varchar, jcjl varchar, jcjl_sj timestamp, jdrq timestamp, jdys varchar,
    jdysid varchar, jdyy varchar, jdyyid varchar, jtzz_arrdqid varchar, jtzz_dqfhmc varchar, jtzz_dqid varchar,
    jtzz_mx varchar, last_modified timestamp, mq_grid varchar, mq_lxdh varchar, pku numeric, pku_jg varchar, xb varchar,
    xm varchar, zl smallint, zl_dwmc varchar, zl_kssj timestamp, zt smallint);

-- 服务签名图片 (sj_sign_img, bSjsignimg) [_PH]: xjtzPrint reads the latest row of a child (daid) and service code (fwdm)
create table sj_sign_img (
    sjid varchar primary key, yhid varchar, cjr varchar, daid varchar, fwdm varchar, fwrq timestamp, fwyymc varchar,
    last_modified timestamp, txsm varchar, zt smallint);

-- 通知信息 (sj_fybj_tzxx, bSjfybjtzxx.tzxxSave) [_FN]: one row per recipient (jsryid) of a notice about a record (dyb, dybid)
create table sj_fybj_tzxx (
    tzid varchar primary key, yhid varchar, bt varchar, dwid varchar, dyb varchar, dybid varchar, fsczyid varchar,
    fsczyxm varchar, fsdwid varchar, fsdwmc varchar, fssj timestamp, jsryid varchar, jsryxm varchar,
    last_modified timestamp, lx varchar, nr varchar, yd smallint, ydsj timestamp, zt smallint);

-- proc_xsesc_swzx's second result set: the operator's (p_ryid) unread notices (sj_fybj_tzxx), newest first.
create or replace function proc_xsesc_swzx_2(p_type text, p_dwid text, p_rq1 text, p_rq2 text, p_ryid text)
returns setof sj_fybj_tzxx language sql stable as $$
    select * from sj_fybj_tzxx where zt = 0 and yd = 0 and jsryid = p_ryid order by fssj desc $$;

-- fun_pub_getdqfhmc(地区id) -> 地区复合名称 (e.g. 浙江省杭州市). Called with a unit's region code or its first 4 (+'00'),
-- 6 or 9 characters (sj_etbj_xsesc.CardStatistics:216-224, sj_etbj_xsesc.CardPrintAndPhoto:126-128); the row whose dqid matches, else whose xzdqid matches.
create or replace function fun_pub_getdqfhmc(p_dqid text) returns varchar
language sql stable as $$
    select xzdq.dqfhmc from dm_xtgl_xzdq xzdq
    where xzdq.dqid = p_dqid or xzdq.xzdqid = p_dqid
    order by case when xzdq.dqid = p_dqid then 0 else 1 end
    limit 1 $$;

-- 阳性儿筛查卡查询 (cxkSearch, sj_etbj_xsesc.PositiveFollowUps:436): key xkid, sort sybh; filters cxsj, sybh, xklx, cxdwid, xm, *_jg, dwid,
-- jtzz_dqid. The open cards of children with a suspect (kyyx) or confirmed (qzyx) positive open card, so a recall
-- card is listed beside the card that was positive; yxzt is the card's own state. cxdz_dqid: region of the collecting unit.
create view vw_sj_xsesc_cxkcx as
select cxk.*, dwdm.dqid as cxdz_dqid,
       cast(case when cxk.qzyx = 1 then '确诊阳性' when cxk.kyyx = 1 then '可疑阳性' else '' end as varchar) as yxzt
from sj_xsesc_cxk cxk
left join dm_xtgl_dwdm dwdm on dwdm.dwid = cxk.cxdwid
where cxk.zt = 0
  and exists (select 1 from sj_xsesc_cxk k where k.zt = 0 and k.etid = cxk.etid and (k.kyyx = 1 or k.qzyx = 1));

-- 阳性儿专案查询 (yxeSearch, sj_etbj_xsesc.PositiveFollowUps:606): key zaid, sort jdrq; filters jtzz_dqid, cxdz_dqid (region of the
-- collecting unit), cxdwid, jddwid (the case's unit, jdyyid), cxsj, jdrq, fcqk, xm, *_jg. Open cases (zt=0);
-- fcqk/zlqk/jazt/dqzt with the texts of yxeListSearch (sj_etbj_xsesc.CardDispatch:539).
create view vw_sj_xsesc_yxecx as
select za.*, za.jdyyid as jddwid, dwdm.dqid as cxdz_dqid,
       cast(case when za.fc = 1 then '已复查' else '待复查' end as varchar) as fcqk,
       cast(case when za.zl = 1 then '已治疗' else '待治疗' end as varchar) as zlqk,
       cast(case when za.ja = 1 then '是' else '否' end as varchar) as jazt,
       cast(case when coalesce(za.fc, 0) = 0 then '待复查' when coalesce(za.zl, 0) = 0 then '待治疗' else '管理中' end as varchar) as dqzt
from sj_xsesc_yxeza za
left join dm_xtgl_dwdm dwdm on dwdm.dwid = za.cxdwid
where za.zt = 0;

-- 随访登记查询 (sfdjSearch lx=sfdj, sj_etbj_xsesc.PositiveFollowUps:758): follow-ups of blood cards (sfdj.xkid = card xkid); key sfid,
-- sort sfrq; filters jtzz_dqid, cxdz_dqid, sfyyid, sfrq, jdrq, xm, *_jg. A card has no 建档日期: jdrq is its entry date lrrq.
create view vw_sj_xsesc_sfdjcx as
select sfdj.sfid, sfdj.yhid, sfdj.xkid, sfdj.sflx, sfdj.sffs, sfdj.sfqk, sfdj.sfsm, sfdj.sfrq, sfdj.yyrq, sfdj.sfys,
       sfdj.sfysid, sfdj.sfyy, sfdj.sfyyid, sfdj.bzsm, sfdj.dwid, sfdj.last_modified,
       cxk.etid, cxk.xm, cxk.xb, cxk.csrq, cxk.xkbh, cxk.sybh, cxk.scbh, cxk.xklx, cxk.cxsj, cxk.cxdwid, cxk.cxdwmc,
       cxk.cxys, cxk.mq_lxdh, cxk.fq_lxdh, cxk.jtzz_arrdqid, cxk.jtzz_dqid, cxk.jtzz_dqfhmc, cxk.jtzz_mx,
       cxk.pku, cxk.pku_jg, cxk.ch, cxk.ch_jg, cxk.g6pd, cxk.g6pd_jg, cxk.cah, cxk.cah_jg, cxk.jcjl, cxk.kyyx, cxk.qzyx,
       cxk.zh, cxk.zh_suc, cxk.lrrq as jdrq, dwdm.dqid as cxdz_dqid
from sj_xsesc_sfdj sfdj
inner join sj_xsesc_cxk cxk on cxk.xkid = sfdj.xkid and cxk.zt = 0
left join dm_xtgl_dwdm dwdm on dwdm.dwid = cxk.cxdwid
where sfdj.zt = 0;

-- 阳性儿随访查询 (sfdjSearch lx=yxesfdj): follow-ups of positive cases (sfdj.xkid = case zaid, as sj_etbj_xsesc.CardPrintAndPhoto:156);
-- same filters, jdrq is the case's 建档日期.
create view vw_sj_xsesc_yxesfdjcx as
select sfdj.sfid, sfdj.yhid, sfdj.xkid, sfdj.sflx, sfdj.sffs, sfdj.sfqk, sfdj.sfsm, sfdj.sfrq, sfdj.yyrq, sfdj.sfys,
       sfdj.sfysid, sfdj.sfyy, sfdj.sfyyid, sfdj.bzsm, sfdj.dwid, sfdj.last_modified,
       za.zaid, za.etid, za.xm, za.xb, za.csrq, za.dabh, za.cxsj, za.cxdwid, za.cxdwmc, za.mq_lxdh, za.fq_lxdh,
       za.jtzz_arrdqid, za.jtzz_dqid, za.jtzz_dqfhmc, za.jtzz_mx,
       za.pku, za.pku_jg, za.ch, za.ch_jg, za.g6pd, za.g6pd_jg, za.cah, za.cah_jg, za.jcjl,
       za.jdrq, za.jdyyid, za.jdyy, za.jdys, za.fc, za.fc_fcsj, za.fc_fcdwmc, za.zl, za.zl_kssj, za.zl_dwmc, za.ja,
       dwdm.dqid as cxdz_dqid
from sj_xsesc_sfdj sfdj
inner join sj_xsesc_yxeza za on za.zaid = sfdj.xkid and za.zt = 0
left join dm_xtgl_dwdm dwdm on dwdm.dwid = za.cxdwid
where sfdj.zt = 0;

-- 集体儿童：学校代码、班级、学籍、教职工体检、班级字典；年报与统计视图
-- 集体儿童（幼儿园）：班级、学籍、中心学校、教职工体检、保健指导模板 [_ET]（sj_etbj_jtet.cs, sj_etbj_jtet.ClassInitialization, sj_etbj_jtet.EnrollmentLedger, sj_etbj_jtet.ExamEntry, sj_etbj_jtet.ExamCaseRegistration, sj_etbj_jtet.StaffHealthExams, sj_etbj_jtet.KindergartenProfiles）

-- replaces the hand-made "create table sj_jtet_bj" of db/schema.sql (集体儿童 班级); keeps its columns bjid, yhid, dwid,
-- yeyid, mc, bh, zt (ChildHealthHandler.HighRiskCaseAnalysis:106, sj_etbj_jtet.EnrollmentLedger:172, sj_etbj_jtet.ExamReports:294, sj_etbj_jtet.CompletionStatistics:613 join on bjid/yeyid/zt and read mc, bh, bm, lb, nf,
-- jj). Model sj_jtet_bj; the paged list (jtet:364) filters yeyid, nf, jj; jtet:731 filters yeyid, nf, jj, lb, bh.


-- replaces the hand-made "create table sj_jtet_xj" of db/schema.sql (集体儿童 学籍); keeps its columns xjid, yhid, dwid,
-- etid, bjxh, jhr_lxdh, zt (ChildHealthHandler.ChildSearch:626/630). Model sj_jtet_xj; sj_etbj_jtet.EnrollmentLedger:169 and jtet:687 read xj.* and filter nf, jj, rylx,
-- zcyy, zcsj and sort on rysj; jtet:449 filters etid, bjid, nf, xq, jj.


-- 中心学校代码（model dm_zxxx; sj_etbj_jtet.KindergartenProfiles CreateCenterSchool writes it; sj_etbj_jtet.KindergartenProfiles:276/382 and sj_etbj_jtet.EnrollmentLedger:204 read zxxxid, mc, dm,
-- dqid, zt）
create table dm_zxxx (
    zxxxid varchar primary key, yhid varchar, bbh timestamp, dm varchar, dqid varchar, dwid varchar, last_modified timestamp,
    mc varchar, pybm varchar, zt smallint default 0, zxxxid_f varchar);

-- 托幼机构教职工健康体检（model sj_jtet_jstj; sj_etbj_jtet.StaffHealthExams JstjSave/DiseaseAnalysis, sj_etbj_jtet.ExamCaseRegistration jstjSearch, sj_etbj_jtet.ExamAnalysisQueries jstj_list）
create table sj_jtet_jstj (
    sjid varchar primary key, yhid varchar, bh varchar, csrq timestamp, czyid varchar, czyxm varchar, dwid varchar,
    fzjc_qt varchar, fzjc_xdt varchar, fzjc_xp varchar, gw varchar, hyjc_bazym varchar, hyjc_dc varchar, hyjc_hiv varchar,
    hyjc_lqj varchar, hyjc_md varchar, hyjc_nzj varchar, hyjc_qt varchar, hyjc_ybky varchar, hyzk varchar, jcjg varchar,
    jws varchar, last_modified timestamp, lk_gp varchar, lk_qt varchar, lk_xf varchar, mz varchar, nf varchar, nl smallint,
    sfz_hm varchar, tgjc_xy1 numeric, tgjc_xy2 numeric, tjbh varchar, tjrq timestamp, tjys varchar, tjyy varchar,
    wk_ph varchar, wk_sz varchar, wk_wg varchar, xb varchar, xm varchar, yeybm varchar, yeyid varchar, yeymc varchar,
    ysyj varchar, zt smallint default 0);

-- 集体儿童保健指导（补交诊断）模板: sj_etbj_jtet.KindergartenProfiles:702 inserts positionally "values (yhid, sjid, bh, lr, null, null, lrrq)", so the
-- column order matters; the code never names the two null columns (lrr, bz are guesses). sjid is compared as a number
-- (sjid>500; max(sjid) through Convert.ToInt32) and written quoted ('501'), so it is int. Readers: sj_etbj_jtet.StaffHealthExams:365/397,
-- sj_etbj_jtet.KindergartenProfiles:638/664 (select *), sj_etbj_jtet.EnrollmentLedger:365 (lr of sjid '501').
create table dm_jtet_bjzd (
    yhid varchar, sjid int primary key, bh varchar, lr text, lrr varchar, bz varchar, lrrq timestamp);

-- 集体儿童 part 2：体检报告、统计、年报 [_ET]（sj_etbj_jtet.ExamReports, sj_etbj_jtet.BasicConditionReport, sj_etbj_jtet.BasicReportList, sj_etbj_jtet.UnifiedAnnualReport, sj_etbj_jtet.CompletionStatistics, sj_etbj_jtet.ExamDashboard, sj_etbj_jtet.ExamAnalysisReport, sj_etbj_jtet.ExamAnalysisQueries, sj_etbj_jtet.UnifiedReportSql）. Load after db/schema.sql.

-- 集体儿童体检基本情况表（年报）（model sj_jtet_bb_jbqdnbb, bSjjtetbbjbqdnbb）. sj_etbj_jtet.BasicConditionReport QueryReport "sc" builds the rows,
-- SaveReport stores the posted rows as they are (InsertUpdateSqlForValue of the deserialised model), so the model and the
-- table carry every column of the "cx" select (sj_etbj_jtet.BasicConditionReport:320-329) besides the ones the code sets; LockReport flips sd.
-- sj_etbj_jtet.BasicReportList GetBasicListJson: select * ... nf, tjlb, yey_gsd_dqid, yeyid (like), hklb, nld=6|7|0 (a number), sd=1.
create table sj_jtet_bb_jbqdnbb (
    sjid varchar(50) primary key, yhid varchar, bxxkz smallint, bz varchar, cxrs int, dwid varchar, fpl numeric,
    gll numeric, hb_bc int, hb_bz varchar, hb_fp_qd int, hb_fp_zd int, hb_fp_zhd int, hb_glbhdq int, hb_glbhfq int,
    hb_hxd_fy int, hb_hxd_sg int, hb_hxd_zy int, hb_jx int, hb_pfb int, hb_px_qd int, hb_px_zd int, hb_px_zhd int,
    hb_qt int, hb_rs int, hb_wssqf int, hb_xhd_fx int, hb_xhd_qt int, hb_xs int, hb_xxg int, hb_yb_qt int, hb_yb_sy int,
    hb_yybl int, hb_yybl_dtz int, hb_yybl_szch int, hb_yybl_xs int, hb_yybl_yzyybl int, hbet int, hbl numeric, hbls int,
    hklb varchar, ja_dm smallint, ja_mc varchar, jket int, last_modified timestamp, nf varchar, nld int, pxl numeric,
    qcl numeric, qd_bf int, qd_bj int, qd_bqty int, qd_dep int, qd_dts int, qd_dzz int, qd_fh int, qd_glbhyz int,
    qd_gwwj int, qd_jmy int, qd_ls int, qd_qc int, qd_qt int, qd_rs int, qd_sq int, qsrq timestamp, sc_jzs int,
    sc_pj1sd int, sc_pj2sd int, sc_pj3sd int, sc_pj_1sd int, sc_pj_2sd int, sc_pj_3sd int, sc_pj_jz int,
    sd smallint default 0, sd_czyxm varchar, sgtz_jzs int, sgtz_pj1sd int, sgtz_pj2sd int, sgtz_pj3sd int, sgtz_pj_1sd int,
    sgtz_pj_2sd int, sgtz_pj_3sd int, sgtz_pj_jz int, sjjb int, sjjbmc varchar, sjl numeric, sjrs int, ss varchar, sx int,
    tjlb varchar, tz_jzs int, tz_pj1sd int, tz_pj2sd int, tz_pj3sd int, tz_pj_1sd int, tz_pj_2sd int, tz_pj_3sd int,
    tz_pj_jz int, xian_sx int, yey_gsd_dqfhmc varchar, yey_gsd_dqid varchar, yey_mc varchar, yeyid varchar, yjrs int,
    yybll numeric, zt smallint default 0, zzrq timestamp);

-- 托幼机构卫生保健统一年报表（model sj_jtet_bb_tynbb, bSjjtetbbtynbb）: sj_etbj_jtet.UnifiedAnnualReport tyglnbb ("cx" reads the four column lists
-- of sj_etbj_jtet.UnifiedAnnualReport:47-58 joined with sj_jtet_yey on yeyid; "save"/"lock" per section with the locks jbqk_sd, b1_sd, b2_sd, b3_sd),
-- sj_etbj_jtet.ExamAnalysisQueries GetNextSortIndex (max(xian_sx)) and updateSingle (a numeric value into any column, where sjid and zt=0).
-- b2_bjys_gznx and b2_bjy_gznx are read by the gzrypxqk list (sj_etbj_jtet.UnifiedAnnualReport:54) and are not model fields.
create table sj_jtet_bb_tynbb (
    sjid varchar(50) primary key, yhid varchar, b1_bjsmj_bhg int, b1_bjsmj_hg int, b1_bjsmj_w int, b1_bjssbqq smallint,
    b1_bjys_jz int, b1_bjys_zz int, b1_frdb varchar, b1_jb varchar, b1_lxdh varchar, b1_sd smallint default 0,
    b1_sd_czyxm varchar, b1_sqtb int, b1_wsbjhgdw smallint, b1_wsbjtzs int, b1_wsbjzdjq smallint, b1_xxdz varchar,
    b1_xz_gl int, b1_xz_sl int, b2_bjy_pxsj varchar, b2_bjy_xb varchar, b2_bjy_xm varchar, b2_bjys_pxsj varchar,
    b2_bjys_xb varchar, b2_bjys_xm varchar, b2_bjys_zc varchar, b2_byy_sgzs int, b2_csy_sgzs int, b2_dlss int,
    b2_sd smallint default 0, b2_sd_czyxm varchar, b2_ssdc int, b3_clrs int, b3_dqtj_sjrs int, b3_dqtj_sjrs_all int,
    b3_dqtj_tjl numeric, b3_dqtj_yjrs int, b3_fpe_hbl numeric, b3_fpe_rs int, b3_glb_hbl numeric, b3_glb_rs int,
    b3_hbhfjzl numeric, b3_hbhfrs int, b3_hbl numeric, b3_hbzrs int, b3_jkl numeric, b3_jkrs int, b3_px_rs int,
    b3_pxe_hbl numeric, b3_qc_hbl numeric, b3_qc_rs int, b3_rytjl numeric, b3_rytjs int, b3_sc_2sd int, b3_sc_js int,
    b3_sc_jsl numeric, b3_sd smallint default 0, b3_sd_czyxm varchar, b3_sgtz2sd int, b3_sgtz_2sd int, b3_sgtz_js int,
    b3_sgtz_jsl numeric, b3_tz_2sd int, b3_tz_js int, b3_tz_jsl numeric, b3_tzjc_bhg int, b3_tzjc_hg int, b3_tzjc_lh int,
    b3_tzjc_rs int, b3_tzjc_yx int, b3_xrys int, b3_yybl_hbl numeric, b3_yybl_rs int, dwid varchar, jbqk_bjry_bjy int,
    jbqk_bjry_bjys int, jbqk_bjry_byy int, jbqk_bjry_js int, jbqk_bk int, jbqk_bs int, jbqk_cz int, jbqk_dz int,
    jbqk_ets_02 int, jbqk_ets_34 int, jbqk_ets_36 int, jbqk_ets_56 int, jbqk_ets_zs int, jbqk_gz int, jbqk_kqbjrs int,
    jbqk_pjnl int, jbqk_qt int, jbqk_sd smallint default 0, jbqk_sd_czyxm varchar, jbqk_tlbjrs int, jbqk_ybjrs int,
    jbqk_yz int, jbqk_zgzs int, nf varchar, sjjb int, sjjbmc varchar, xian_dqid varchar, xian_sx smallint,
    xiang_dqfhmc varchar, xiang_dqid varchar, yey_gsd_dqfhmc varchar, yey_gsd_dqid varchar, yey_mc varchar, yeyid varchar,
    zt smallint default 0, b2_bjy_gznx varchar, b2_bjys_gznx varchar);

-- 体检报告查询 tjbgdSearch (sj_etbj_jtet.ExamReports:226) filters "hyjc_vd_jg = '..'" (维生素D 检测结果) on the exam


-- 集体儿童体检分析（GetExamStatistics, sj_etbj_jtet.ExamAnalysisQueries:113-150）。The reader runs "select * from vw_... jkjc where 1=1"
-- plus jkjc.tjlb, jkjc.nf, jkjc.jj, jkjc.yeyid, jkjc.bjlb, jkjc.bjmc (=) and jkjc.tjrq (>= day, < day after), so every view
-- exposes those columns, and the summary views are grouped by them: one row per exam group
-- (体检类别, 年份, 季节, 幼儿园, 班级类别, 班级, 体检日期); tjrq is the exam day (date). The caller adds up the rows of
-- the groups it asked for. Its region filter "yey.gsd_dqid='..%'" names an alias that the reader's FROM lacks and fails
-- with any view. Counts are children: count(distinct etid).
-- 阳性 (positive) = a finding in 疾病 jbsj or 躯体缺点 qdsj (items separated by , ， ; ； 、; "无" is none), the fields
-- that the other kindergarten statistics count diseases from (sj_etbj_jtet.BasicConditionReport, sj_etbj_jtet.CompletionStatistics, sj_etbj_jtet.UnifiedReportSql); 结论 = the items of jcjg (检查结果).

-- helper: one row per live exam of a live child in a live kindergarten, with its age band and positive flags
create view vw_jtet_tjfx_base as
select ettj.sjid, ettj.etid, ettj.xm, ettj.xb, ettj.csrq, ettj.nl, ettj.sznl,
    case when ettj.nl is null then '未知' when ettj.nl < 3 then '0-2' when ettj.nl < 5 then '3-4' when ettj.nl < 7 then '5-6'
        else '7岁及以上' end as nld,
    case when ettj.nl is null then 5 when ettj.nl < 3 then 1 when ettj.nl < 5 then 2 when ettj.nl < 7 then 3 else 4 end as nld_xh,
    ettj.tjlb, ettj.nf, ettj.jj, ettj.yeyid, coalesce(nullif(ettj.yeymc, ''), yey.mc) as yeymc, yey.jb as yey_jb,
    yey.xz as yey_xz, ettj.bjid, ettj.bjlb, ettj.bjmc, cast(ettj.tjrq as date) as tjrq, ettj.tz, ettj.sc, ettj.tgfypj,
    ettj.jbsj, ettj.qdsj, ettj.jcjg, ettj.ysjl, ettj.jcdwmc, ettj.jcys_zj, xse.lxdh,
    case when exists (select 1 from regexp_split_to_table(coalesce(ettj.jbsj, ''), '[,，;；、]') s where btrim(s) not in ('', '无'))
        then 1 else 0 end as jb_yx,
    case when exists (select 1 from regexp_split_to_table(coalesce(ettj.qdsj, ''), '[,，;；、]') s where btrim(s) not in ('', '无'))
        then 1 else 0 end as qd_yx
from sj_jtet_kb_ettj ettj
inner join sj_et_xse xse on xse.etid = ettj.etid and xse.zt = 0
inner join sj_jtet_yey yey on yey.yeyid = ettj.yeyid and yey.zt = 0
where ettj.zt = 0;

-- helper: one row per exam and positive finding (lb 疾病 from jbsj, 缺点 from qdsj)
create view vw_jtet_tjfx_base_xm as
select distinct e.sjid, e.etid, e.xb, e.nld, e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq, x.lb, x.xmmc
from vw_jtet_tjfx_base e
cross join lateral (
    select '疾病' as lb, btrim(s) as xmmc from regexp_split_to_table(coalesce(e.jbsj, ''), '[,，;；、]') s
    union all
    select '缺点', btrim(s) from regexp_split_to_table(coalesce(e.qdsj, ''), '[,，;；、]') s) x
where x.xmmc not in ('', '无');

-- 基本资料 (jbzl): who was examined, per group: kindergarten level and type, children by sex and age band
create view vw_jtet_tjfx_jbzl as
select e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.yey_jb, e.yey_xz, e.bjlb, e.bjmc, e.tjrq,
    count(distinct e.etid) as tjrs,
    count(distinct case when e.xb = '男' then e.etid end) as nrs,
    count(distinct case when e.xb = '女' then e.etid end) as vrs,
    count(distinct case when e.nld = '0-2' then e.etid end) as rs_02,
    count(distinct case when e.nld = '3-4' then e.etid end) as rs_34,
    count(distinct case when e.nld = '5-6' then e.etid end) as rs_56,
    count(distinct case when e.nld = '7岁及以上' then e.etid end) as rs_7
from vw_jtet_tjfx_base e
group by e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.yey_jb, e.yey_xz, e.bjlb, e.bjmc, e.tjrq;

-- 阳性检出人数总表 (yxjcrszb): examined, positive and normal children per group, positives by sex and by source
create view vw_jtet_tjfx_yxtj_zb as
select e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq,
    count(distinct e.etid) as tjrs,
    count(distinct case when e.jb_yx = 1 or e.qd_yx = 1 then e.etid end) as yxrs,
    round(count(distinct case when e.jb_yx = 1 or e.qd_yx = 1 then e.etid end) * 100.0 / nullif(count(distinct e.etid), 0), 2) as yxl,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 then e.etid end) as zcrs,
    round(count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 then e.etid end) * 100.0 / nullif(count(distinct e.etid), 0), 2) as zcl,
    count(distinct case when (e.jb_yx = 1 or e.qd_yx = 1) and e.xb = '男' then e.etid end) as yxrs_n,
    count(distinct case when (e.jb_yx = 1 or e.qd_yx = 1) and e.xb = '女' then e.etid end) as yxrs_v,
    count(distinct case when e.jb_yx = 1 then e.etid end) as jb_yxrs,
    count(distinct case when e.qd_yx = 1 then e.etid end) as qd_yxrs
from vw_jtet_tjfx_base e
group by e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq;

-- 阳性检出 by 年龄段 (yxjcNld): examined and positive children per group and age band (nld_xh orders the bands)
create view vw_jtet_tjfx_yxtj_nld as
select e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq, e.nld, e.nld_xh,
    count(distinct e.etid) as tjrs,
    count(distinct case when e.jb_yx = 1 or e.qd_yx = 1 then e.etid end) as yxrs,
    round(count(distinct case when e.jb_yx = 1 or e.qd_yx = 1 then e.etid end) * 100.0 / nullif(count(distinct e.etid), 0), 2) as yxl
from vw_jtet_tjfx_base e
group by e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq, e.nld, e.nld_xh;

-- 阳性 Top10 (yxtjTop): the ten most frequent findings of each group, pm 1..10; yxl = share of the group's examined children
create view vw_jtet_tjfx_yxtj_top10 as
select t.tjlb, t.nf, t.jj, t.yeyid, t.yeymc, t.bjlb, t.bjmc, t.tjrq, t.pm, t.xmmc, t.lb, t.yxrs, z.tjrs,
    round(t.yxrs * 100.0 / nullif(z.tjrs, 0), 2) as yxl
from (
    select m.tjlb, m.nf, m.jj, m.yeyid, m.yeymc, m.bjlb, m.bjmc, m.tjrq, m.xmmc,
        string_agg(distinct m.lb, '/') as lb, count(distinct m.etid) as yxrs,
        row_number() over (partition by m.tjlb, m.nf, m.jj, m.yeyid, m.yeymc, m.bjlb, m.bjmc, m.tjrq
            order by count(distinct m.etid) desc, m.xmmc) as pm
    from vw_jtet_tjfx_base_xm m
    group by m.tjlb, m.nf, m.jj, m.yeyid, m.yeymc, m.bjlb, m.bjmc, m.tjrq, m.xmmc) t
inner join vw_jtet_tjfx_yxtj_zb z on z.tjlb is not distinct from t.tjlb and z.nf is not distinct from t.nf
    and z.jj is not distinct from t.jj and z.yeyid is not distinct from t.yeyid and z.yeymc is not distinct from t.yeymc
    and z.bjlb is not distinct from t.bjlb and z.bjmc is not distinct from t.bjmc and z.tjrq is not distinct from t.tjrq
where t.pm <= 10;

-- 体检结论统计表 (tjjltjb): children per conclusion item of jcjg (blank: 未填写) per group, bl = share of the examined
create view vw_jtet_tjfx_yxtj_jl as
select j.tjlb, j.nf, j.jj, j.yeyid, j.yeymc, j.bjlb, j.bjmc, j.tjrq, j.jl, j.rs, z.tjrs, round(j.rs * 100.0 / nullif(z.tjrs, 0), 2) as bl
from (
    select e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq, x.jl, count(distinct e.etid) as rs
    from vw_jtet_tjfx_base e
    cross join lateral (
        select distinct coalesce(nullif(btrim(s), ''), '未填写') as jl
        from regexp_split_to_table(coalesce(e.jcjg, ''), '[,，;；、]') s
        where btrim(s) <> '' or btrim(coalesce(e.jcjg, '')) = '') x
    group by e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq, x.jl) j
inner join vw_jtet_tjfx_yxtj_zb z on z.tjlb is not distinct from j.tjlb and z.nf is not distinct from j.nf
    and z.jj is not distinct from j.jj and z.yeyid is not distinct from j.yeyid and z.yeymc is not distinct from j.yeymc
    and z.bjlb is not distinct from j.bjlb and z.bjmc is not distinct from j.bjmc and z.tjrq is not distinct from j.tjrq;

-- 重点人员结论明细 (zdjlrymx): one row per exam with a positive finding, with the child, the findings and the conclusion
create view vw_jtet_tjfx_yxtj_jlmx as
select e.sjid, e.etid, e.xm, e.xb, e.csrq, e.nl, e.sznl, e.nld, e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq,
    e.tz, e.sc, e.tgfypj, e.jbsj, e.qdsj, e.jcjg, e.ysjl, e.lxdh, e.jcdwmc, e.jcys_zj
from vw_jtet_tjfx_base e
where e.jb_yx = 1 or e.qd_yx = 1;

-- 其他人员概括 (qtryhz): the children without a positive finding per group, by sex and age band; bl = share of the examined
create view vw_jtet_tjfx_yxtj_hz as
select e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 then e.etid end) as rs,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.xb = '男' then e.etid end) as nrs,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.xb = '女' then e.etid end) as vrs,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.nld = '0-2' then e.etid end) as rs_02,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.nld = '3-4' then e.etid end) as rs_34,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.nld = '5-6' then e.etid end) as rs_56,
    count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 and e.nld = '7岁及以上' then e.etid end) as rs_7,
    count(distinct e.etid) as tjrs,
    round(count(distinct case when e.jb_yx = 0 and e.qd_yx = 0 then e.etid end) * 100.0 / nullif(count(distinct e.etid), 0), 2) as bl
from vw_jtet_tjfx_base e
group by e.tjlb, e.nf, e.jj, e.yeyid, e.yeymc, e.bjlb, e.bjmc, e.tjrq;

-- vw_et_mzgzt_hs / vw_et_mzgzt_add: registrations of sj_mz_ghdj with the child's record status
create view vw_et_mzgzt_hs as
select g.patientid, g.xm, g.xb, g.jzkh, g.jzid, g.mz, g.sfz_hm, g.nl, g.lxdh, g.csrq, g.gj, g.ghrq, g.ghksmc, g.ghys,
       xse.grid, jbzl.dwid, xse.hkdz_dqfhmc, xse.hkdz_dqid, xse.jtzz_dqid, jbqk.mq_hkdz_dqid,
       case when jbzl.jd = 1 then '已建档' else '未建档' end as jd,
       case when jbzl.ja = 1 then '已结案' else '未结案' end as ja,
       case when jbzl.zc = 1 then '已转出' else '未转出' end as zc,
       gweza.gwezaid, zae.zaid,
       case when gweza.gwezaid is not null then '是' else '否' end as gwe,
       (select string_agg(replace(gwys.gwys, '<gwys>', '') || ';', '' order by gwys.xh)
          from sj_etbj_gweza_gwys gwys where gwys.gwezaid = gweza.gwezaid and gwys.zt = 0) as gwys,
       (select count(*) from sj_et_jtfs jtfs where jtfs.etid = g.patientid and jtfs.zt = 0) as jtfscs,
       (select count(*) from sj_etbj_gweza_sfjl sfjl where sfjl.gwezaid = gweza.gwezaid and sfjl.zt = 0) as sfcs,
       (select count(*) from sj_etbj_jkjc jkjc where jkjc.etid = g.patientid and jkjc.zt = 0) as jkjccs
from sj_mz_ghdj g
left join sj_et_xse xse on xse.etid = g.patientid and xse.zt = 0
left join sj_etbj_jbzl jbzl on jbzl.etid = g.patientid and jbzl.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = g.patientid and jbqk.zt = 0
left join lateral (select gweza.gwezaid from sj_etbj_gweza gweza
                   where gweza.etid = g.patientid and gweza.zt = 0 and coalesce(gweza.ja, 0) = 0
                   order by gweza.cjrq desc nulls last limit 1) gweza on true
left join lateral (select zae.zaid from sj_etbj_za_gwe zae
                   where zae.etid = g.patientid and zae.zt = 0 and coalesce(zae.ja, 0) = 0
                   order by zae.zaid desc limit 1) zae on true
where g.js = 1;

create view vw_et_mzgzt_add as
select g.patientid, g.xm, g.xb, g.jzkh, g.jzid, g.mz, g.sfz_hm, g.nl, g.lxdh, g.csrq, g.gj, g.ghrq, g.ghksmc, g.ghys,
       xse.grid, jbzl.dwid, xse.hkdz_dqfhmc, xse.hkdz_dqid, xse.jtzz_dqid, jbqk.mq_hkdz_dqid,
       case when jbzl.jd = 1 then '已建档' else '未建档' end as jd,
       case when jbzl.ja = 1 then '已结案' else '未结案' end as ja,
       case when jbzl.zc = 1 then '已转出' else '未转出' end as zc,
       gweza.gwezaid, zae.zaid,
       case when gweza.gwezaid is not null then '是' else '否' end as gwe,
       (select string_agg(replace(gwys.gwys, '<gwys>', '') || ';', '' order by gwys.xh)
          from sj_etbj_gweza_gwys gwys where gwys.gwezaid = gweza.gwezaid and gwys.zt = 0) as gwys,
       (select count(*) from sj_et_jtfs jtfs where jtfs.etid = g.patientid and jtfs.zt = 0) as jtfscs,
       (select count(*) from sj_etbj_gweza_sfjl sfjl where sfjl.gwezaid = gweza.gwezaid and sfjl.zt = 0) as sfcs,
       (select count(*) from sj_etbj_jkjc jkjc where jkjc.etid = g.patientid and jkjc.zt = 0) as jkjccs
from sj_mz_ghdj g
left join sj_et_xse xse on xse.etid = g.patientid and xse.zt = 0
left join sj_etbj_jbzl jbzl on jbzl.etid = g.patientid and jbzl.zt = 0
left join sj_et_xse_jbqk jbqk on jbqk.etid = g.patientid and jbqk.zt = 0
left join lateral (select gweza.gwezaid from sj_etbj_gweza gweza
                   where gweza.etid = g.patientid and gweza.zt = 0 and coalesce(gweza.ja, 0) = 0
                   order by gweza.cjrq desc nulls last limit 1) gweza on true
left join lateral (select zae.zaid from sj_etbj_za_gwe zae
                   where zae.etid = g.patientid and zae.zt = 0 and coalesce(zae.ja, 0) = 0
                   order by zae.zaid desc limit 1) zae on true
where g.js = 0;

-- Sample data: one region, one unit, one department, one operator with every right on every table.
insert into dm_xtgl_xzdq (dqid, yhid, dqmc, dqfhmc) values ('330100', '1', '杭州市', '浙江省杭州市');
insert into dm_xtgl_dwdm (dwid, yhid, mc, dqid, dqid_xq, xzdqid, gl_jb, gl_jbmc) values ('3301001', '1', '市妇幼保健院', '330100', '330100', '330100', 3, '市级');
insert into dm_xtgl_dwdm_bmks (ksid, yhid, dwid, mc) values ('01', '1', '3301001', '儿童保健科');
insert into dm_xtgl_czy (czyid, yhid, dwid, xm, mc, ryid, lxdh) values ('1001', '1', '3301001', '管理员', 'admin', '1001', '');
insert into dm_xtgl_dwdm_ry (ryid, yhid, xm, dwid) values ('1001', '1', '管理员', '3301001');
insert into dm_xtgl_czyqx (yhid, czyid, bm, czfs)
    select '1', '1001', bm, czfs from unnest(array['dm_etzqfz_bjzd_qzlb', 'dm_etzqfz_pcffdm', 'dm_etzqfz_shshnl', 'dm_jbzd_jbdl', 'dm_jtet_bjzd', 'sj_et_jtfs', 'sj_et_slsc', 'sj_et_tzda', 'sj_et_tzsf', 'sj_et_xse', 'sj_et_xxb_hgxdc', 'sj_et_xxb_jbzl', 'sj_et_xxb_scjl', 'sj_et_xxb_sfb', 'sj_et_xxb_yexx', 'sj_et_xxb_zdjl', 'sj_et_xxb_zqs', 'sj_etbj_bb_jbqd', 'sj_etbj_bb_jxgl', 'sj_etbj_bb_slsc', 'sj_etbj_dagljl', 'sj_etbj_gwetz', 'sj_etbj_gweza', 'sj_etbj_gweza_gwys', 'sj_etbj_gweza_sfjl', 'sj_etbj_gweza_zzd', 'sj_etbj_jbzl', 'sj_etbj_jbzl_cx', 'sj_etbj_jkjc', 'sj_etbj_jtet_jstj', 'sj_etbj_jtet_rytj', 'sj_etbj_jtet_tjcx', 'sj_etbj_jtet_tyycx', 'sj_etbj_tjfx_jbqd', 'sj_etbj_yytz', 'sj_etbj_za_gwe', 'sj_etbj_za_gwefz', 'sj_etbj_zcjl', 'sj_etzqfz_ddst', 'sj_etzqfz_ddstmx', 'sj_etzqfz_gesell', 'sj_etzqfz_gjth', 'sj_etzqfz_pcxm', 'sj_etzqfz_rgcy_qzlb', 'sj_etzqfz_rwzc', 'sj_etzqfz_sjxt_exlb', 'sj_etzqfz_smws_jmyyewj', 'sj_etzqfz_smws_smxgwj', 'sj_etzqfz_xwpd_gdz', 'sj_etzqfz_xwpd_sm', 'sj_etzqfz_xxza', 'sj_etzqfz_zlcy_etznfz', 'sj_jtet_bb_jbqdnbb', 'sj_jtet_bb_tynbb', 'sj_jtet_kb_ettj', 'sj_jtet_tjfx_jbqdb', 'sj_jtet_tjfx_tjbgd', 'sj_jtet_tjfx_tjtjb', 'sj_jtet_xj', 'sj_jtet_yey', 'sj_xsesc_bhgxk', 'sj_xsesc_cxk', 'sj_xsesc_syxk', 'sj_xsesc_xkds', 'sj_xsesc_yxeza', 'sj_ycf_jzjl', 'sj_yyfx_fxbg_zb', 'sj_yyfx_jcdj', 'sj_yyfx_ssdc', 'sj_yyfx_sw']) as bm,
        unnest(array['browse', 'add', 'edit', 'delete', 'print', 'audition', 'total']) as czfs;
